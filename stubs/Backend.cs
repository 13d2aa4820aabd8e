// The folder of the content the outside servers would serve (database, remote config, store,
// Facebook user, song server, device storage); the player sets it from --backend.
using System.IO;

namespace StandIn
{
    public static class Backend
    {
        public static string Dir = "backend";
        public static string Path(string name) => System.IO.Path.Combine(Dir, name);
        public static string Read(string name) => File.Exists(Path(name)) ? File.ReadAllText(Path(name)) : null;
    }
}
