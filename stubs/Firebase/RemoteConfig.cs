// Stand-in for Firebase Remote Config: the fetched values come from backend/remoteconfig.json (an
// object of key: value); without that file the fetch fails and the caller's defaults apply. As
// Firebase does, the activated values are kept on the device and are there at the next start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase
{
    public class FirebaseException : Exception
    {
        public FirebaseException(string message) : base(message) { }
    }
}

namespace Firebase.RemoteConfig
{
    public enum ValueSource { StaticValue, RemoteValue }

    public struct ConfigValue
    {
        public string StringValue { get; internal set; }
        public ValueSource Source { get; internal set; }
    }

    public static class FirebaseRemoteConfig
    {
        static Dictionary<string, string> fetched, active;
        static string Kept => Path.Combine(UnityEngine.Application.persistentDataPath, "remoteconfig-active.json");
        static Dictionary<string, string> Active => active ??= File.Exists(Kept)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Kept)) : new Dictionary<string, string>();

        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            var json = StandIn.Backend.Read("remoteconfig.json");
            if (json == null) return Task.FromException(new FirebaseException("Remote Config: no values to fetch"));
            fetched = JsonDocument.Parse(json).RootElement.EnumerateObject().ToDictionary(p => p.Name,
                p => p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText());
            return Task.CompletedTask;
        }

        public static bool ActivateFetched()
        {
            if (fetched == null) return false;
            active = fetched;
            Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
            File.WriteAllText(Kept, JsonSerializer.Serialize(active));
            return true;
        }

        public static ConfigValue GetValue(string key) => Active.TryGetValue(key, out var v)
            ? new ConfigValue { StringValue = v, Source = ValueSource.RemoteValue }
            : new ConfigValue { StringValue = "", Source = ValueSource.StaticValue };
    }
}
