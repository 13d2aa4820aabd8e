/*
 * Serializable container of localization entries, each pairing a key with text.
 */
using System;
using UnityEngine;

[Serializable]
public class LocalizationData 
{
    public LocalizationItem[] items;
}

[Serializable]
public class LocalizationItem 
{
    public string key;
    public string value;
}
