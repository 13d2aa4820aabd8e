// Stand-in for Firebase Realtime Database: an in-memory JSON tree loaded from backend/database.json;
// the queries (OrderByValue, StartAt, EndAt, LimitToFirst, LimitToLast) are computed on it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        static FirebaseDatabase instance;
        readonly JsonElement root;
        FirebaseDatabase(string json) { root = JsonDocument.Parse(json ?? "{}").RootElement.Clone(); }
        public static FirebaseDatabase DefaultInstance => instance ??= new FirebaseDatabase(StandIn.Backend.Read("database.json"));
        public DatabaseReference RootReference => new DatabaseReference(root, null);
    }

    public class Query
    {
        protected readonly JsonElement? node;
        protected readonly string key;
        bool byValue;
        double? start, end;
        int first = -1, last = -1;
        internal Query(JsonElement? node, string key) { this.node = node; this.key = key; }
        internal JsonElement? Node => node;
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
            if (node == null || node.Value.ValueKind != JsonValueKind.Object) return Task.FromResult(new DataSnapshot(key, node));
            var children = node.Value.EnumerateObject().Select(p => (p.Name, (JsonElement?)p.Value));
            children = byValue
                ? children.OrderBy(c => Number(c.Item2)).ThenBy(c => c.Name, StringComparer.Ordinal)
                : children.OrderBy(c => c.Name, StringComparer.Ordinal);
            if (start != null) children = children.Where(c => Number(c.Item2) >= start);
            if (end != null) children = children.Where(c => Number(c.Item2) <= end);
            var list = children.ToList();
            if (first >= 0) list = list.Take(first).ToList();
            if (last >= 0) list = list.Skip(Math.Max(0, list.Count - last)).ToList();
            return Task.FromResult(new DataSnapshot(key, node, list));
        }

        static double Number(JsonElement? e) => e?.ValueKind == JsonValueKind.Number ? e.Value.GetDouble() : double.MinValue;
    }

    public class DatabaseReference : Query
    {
        internal DatabaseReference(JsonElement? node, string key) : base(node, key) { }
        public DatabaseReference Child(string path)
        {
            JsonElement? n = node;
            foreach (var part in path.Split('/'))
                n = n?.ValueKind == JsonValueKind.Object && n.Value.TryGetProperty(part, out var c) ? c : (JsonElement?)null;
            return new DatabaseReference(n, path.Split('/').Last());
        }
    }

    public class DataSnapshot
    {
        readonly JsonElement? node;
        readonly List<(string, JsonElement?)> children;
        internal DataSnapshot(string key, JsonElement? node, List<(string, JsonElement?)> children = null)
        {
            Key = key;
            this.node = node;
            this.children = children ?? (node?.ValueKind == JsonValueKind.Object
                ? node.Value.EnumerateObject().Select(p => (p.Name, (JsonElement?)p.Value)).OrderBy(c => c.Name, StringComparer.Ordinal).ToList()
                : new List<(string, JsonElement?)>());
        }
        public string Key { get; }
        public bool Exists => node != null;
        public long ChildrenCount => children.Count;
        public IEnumerable<DataSnapshot> Children => children.Select(c => new DataSnapshot(c.Item1, c.Item2));
        public DataSnapshot Child(string path) => new DataSnapshot(path, new DatabaseReference(node, Key).Child(path).Node);
        public object Value => node == null ? null : ToValue(node.Value);

        static object ToValue(JsonElement e) => e.ValueKind switch
        {
            JsonValueKind.Number => e.TryGetInt64(out var l) ? l : (object)e.GetDouble(),
            JsonValueKind.String => e.GetString(),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            JsonValueKind.Object => e.EnumerateObject().ToDictionary(p => p.Name, p => ToValue(p.Value)),
            _ => null,
        };
    }
}
