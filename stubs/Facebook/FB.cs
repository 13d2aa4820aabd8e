// Stand-in for the Facebook SDK: login answers with the user and friends of backend/facebook.json
// ({"id", "name", "picture", "friends": [{"id", "name"}]}), or is cancelled where there is none;
// the graph calls "me" and "me/friends" answer from it; ShareLink calls back as shared.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { }
    public interface IShareResult : IResult { }

    public class AccessToken
    {
        public string UserId { get; internal set; }
    }

    public enum HttpMethod { GET, POST }

    class Result : ILoginResult, IGraphResult, IShareResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public AccessToken AccessToken { get; set; }
    }

    public static class FB
    {
        public static bool IsLoggedIn { get; private set; }

        /// <summary>
        /// Numbers, true, false and null come out as their raw JSON text, a string, whereas the
        /// SDK's own parser gives numbers and booleans.
        /// </summary>
        static object Convert(JsonElement e) => e.ValueKind switch
        {
            JsonValueKind.Object => e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value)),
            JsonValueKind.Array => e.EnumerateArray().Select(Convert).ToList(),
            JsonValueKind.String => e.GetString(),
            _ => e.GetRawText(),
        };

        static Dictionary<string, object> User()
        {
            var json = StandIn.Backend.Read("facebook.json");
            return json == null ? null : (Dictionary<string, object>)Convert(JsonDocument.Parse(json).RootElement);
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var user = User();
            IsLoggedIn = user != null;
            UnityEngine.Debug.Log("facebook: login " + (IsLoggedIn ? user["id"] : "cancelled"));
            callback(new Result { Cancelled = !IsLoggedIn, AccessToken = IsLoggedIn ? new AccessToken { UserId = (string)user["id"] } : null });
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            var user = User();
            if (!IsLoggedIn || user == null) { callback(new Result { Error = "not logged in" }); return; }
            var result = new Result();
            // Any other query, including one with ?fields=, gets every field of the file except
            // friends, and the method is ignored; the Graph API returns only the requested fields.
            if (query.TrimStart('/').StartsWith("me/friends"))
                result.ResultDictionary["data"] = user.TryGetValue("friends", out var f) ? f : new List<object>();
            else
                foreach (var p in user.Where(p => p.Key != "friends")) result.ResultDictionary[p.Key] = p.Value;
            callback(result);
        }

        public static void ShareLink(Uri contentURL, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            UnityEngine.Debug.Log("facebook: share " + contentURL);
            callback?.Invoke(new Result());
        }
    }
}
