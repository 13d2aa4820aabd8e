using System;

/// <summary>One song of the song server's list; type is a SONGTYPE name.</summary>
[Serializable]
public class Item {
    public string path;
    public string name;
    public string type;
    public int diamonds;
    public int flag;
    public string linkYoutube;
    public string info;
}
