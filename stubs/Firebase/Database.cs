// Stand-in for Firebase Realtime Database: an in-memory JSON tree loaded from backend/database.json;
// the queries (OrderByValue, StartAt, EndAt, LimitToFirst, LimitToLast) are computed on it, and
// SetValueAsync writes into the tree for the rest of the run (the file stays as given).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        static FirebaseDatabase instance;
        readonly JsonObject root;
        FirebaseDatabase(string json) { root = JsonNode.Parse(json ?? "{}").AsObject(); }
        public static FirebaseDatabase DefaultInstance => instance ??= new FirebaseDatabase(StandIn.Backend.Read("database.json"));
        public DatabaseReference RootReference => new DatabaseReference(root, new string[0]);
    }

    public class Query
    {
        protected readonly JsonObject root;
        protected readonly string[] path;
        bool byValue;
        double? start, end;
        int first = -1, last = -1;
        internal Query(JsonObject root, string[] path) { this.root = root; this.path = path; }
        internal JsonNode Node => path.Aggregate((JsonNode)root, (n, part) => n is JsonObject o && o.TryGetPropertyValue(part, out var c) ? c : null);
        Query With(Action<Query> change)
        {
            var q = (Query)MemberwiseClone();
            change(q);
            return q;
        }
        public Query OrderByValue() => With(q => q.byValue = true);
        public Query StartAt(double value) => With(q => q.start = value);
        public Query EndAt(double value) => With(q => q.end = value);
        public Query LimitToFirst(int n) => With(q => q.first = n);
        public Query LimitToLast(int n) => With(q => q.last = n);

        public Task<DataSnapshot> GetValueAsync()
        {
            string key = path.LastOrDefault();
            if (!(Node is JsonObject node)) return Task.FromResult(new DataSnapshot(key, Node));
            var children = node.Select(p => (p.Key, p.Value));
            // Keys sort by ordinal text here, where Firebase puts keys that parse as 32-bit
            // integers first, in numeric order; by value, text, booleans and objects all sort
            // below numbers here (see Number), where Firebase puts text and objects after them.
            children = byValue
                ? children.OrderBy(c => Number(c.Item2)).ThenBy(c => c.Key, StringComparer.Ordinal)
                : children.OrderBy(c => c.Key, StringComparer.Ordinal);
            if (start != null) children = children.Where(c => Number(c.Item2) >= start);
            if (end != null) children = children.Where(c => Number(c.Item2) <= end);
            var list = children.ToList();
            if (first >= 0) list = list.Take(first).ToList();
            if (last >= 0) list = list.Skip(Math.Max(0, list.Count - last)).ToList();
            return Task.FromResult(new DataSnapshot(key, node, list));
        }

        internal static double Number(JsonNode n) =>
            n is JsonValue v && v.GetValueKind() == JsonValueKind.Number ? double.Parse(v.ToJsonString(), CultureInfo.InvariantCulture) : double.MinValue;
    }

    public class DatabaseReference : Query
    {
        internal DatabaseReference(JsonObject root, string[] path) : base(root, path) { }
        public DatabaseReference Child(string childPath) => new DatabaseReference(root, path.Concat(childPath.Split('/')).ToArray());

        /// <summary>Writes the value (a number, text or dictionary) here, making the parents that are missing.</summary>
        public Task SetValueAsync(object value)
        {
            JsonObject parent = root;
            foreach (var part in path.Take(path.Length - 1))
            {
                if (!(parent[part] is JsonObject o)) parent[part] = o = new JsonObject();
                parent = o;
            }
            // Writing null leaves the key with a null value, still counted by ChildrenCount, where
            // Firebase removes the node.
            parent[path.Last()] = JsonSerializer.SerializeToNode(value);
            return Task.CompletedTask;
        }
    }

    public class DataSnapshot
    {
        readonly JsonNode node;
        readonly List<(string, JsonNode)> children;
        internal DataSnapshot(string key, JsonNode node, List<(string, JsonNode)> children = null)
        {
            Key = key;
            this.node = node;
            this.children = children ?? (node is JsonObject o
                ? o.Select(p => (p.Key, p.Value)).OrderBy(c => c.Key, StringComparer.Ordinal).ToList()
                : new List<(string, JsonNode)>());
        }
        public string Key { get; }
        public bool Exists => node != null;
        public long ChildrenCount => children.Count;
        public IEnumerable<DataSnapshot> Children => children.Select(c => new DataSnapshot(c.Item1, c.Item2));
        /// <summary>
        /// The child's Key is the whole path passed in, where Firebase gives only its last segment.
        /// </summary>
        public DataSnapshot Child(string path) => new DataSnapshot(path, path.Split('/').Aggregate(node, (n, part) => (n as JsonObject)?[part]));
        public object Value => ToValue(node);

        static object ToValue(JsonNode n) => n switch
        {
            JsonObject o => o.ToDictionary(p => p.Key, p => ToValue(p.Value)),
            JsonValue v => v.GetValueKind() switch
            {
                JsonValueKind.Number => long.TryParse(v.ToJsonString(), out var l) ? l : (object)Query.Number(v),
                JsonValueKind.String => v.GetValue<string>(),
                JsonValueKind.True => true,
                JsonValueKind.False => false,
                _ => null,
            },
            _ => null,
        };
    }
}
