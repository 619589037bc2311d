// Stand-in for the Firebase Realtime Database: an in-memory tree that really stores values,
// orders children by a child's value, limits and counts. It reaches no server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        internal readonly Dictionary<string, object> root = new Dictionary<string, object>();

        public static FirebaseDatabase DefaultInstance { get; private set; } = new FirebaseDatabase();

        public static void Clear()
        {
            DefaultInstance = new FirebaseDatabase();
        }

        public DatabaseReference GetReference(string path)
        {
            return new DatabaseReference(this, path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }

    public class Query
    {
        internal readonly FirebaseDatabase db;
        internal readonly string[] path;
        internal string orderBy;
        internal double? startAt;
        internal int? limitToLast;

        internal Query(FirebaseDatabase db, string[] path)
        {
            this.db = db;
            this.path = path;
        }

        public Query OrderByChild(string child)
        {
            var q = Copy();
            q.orderBy = child;
            return q;
        }

        public Query StartAt(double value)
        {
            var q = Copy();
            q.startAt = value;
            return q;
        }

        public Query LimitToLast(int limit)
        {
            var q = Copy();
            q.limitToLast = limit;
            return q;
        }

        private Query Copy()
        {
            return new Query(db, path) { orderBy = orderBy, startAt = startAt, limitToLast = limitToLast };
        }

        internal object Node()
        {
            object node = db.root;
            foreach (var key in path)
            {
                if (!(node is Dictionary<string, object> dict) || !dict.TryGetValue(key, out node))
                {
                    return null;
                }
            }
            return node;
        }

        /// <summary>
        /// The returned task is already finished here, while Firebase's finishes later, once data
        /// arrives.
        /// </summary>
        public Task<DataSnapshot> GetValueAsync()
        {
            var node = Node();
            var key = path.Length > 0 ? path[path.Length - 1] : null;
            // Without OrderByChild, the stub drops StartAt and LimitToLast and returns the whole
            // node, while Firebase still applies a limit in key order.
            if (orderBy == null || !(node is Dictionary<string, object> dict))
            {
                return Task.FromResult(new DataSnapshot(key, node));
            }
            // Child values are converted to double, so a string value makes this throw, while
            // Firebase sorts strings after numbers.
            Func<KeyValuePair<string, object>, double> order = kv =>
                kv.Value is Dictionary<string, object> c && c.TryGetValue(orderBy, out var v) ? Convert.ToDouble(v, CultureInfo.InvariantCulture) : double.MinValue;
            var children = dict.Where(kv => startAt == null || order(kv) >= startAt.Value).OrderBy(order).ToList();
            if (limitToLast != null && children.Count > limitToLast.Value)
            {
                children = children.Skip(children.Count - limitToLast.Value).ToList();
            }
            return Task.FromResult(new DataSnapshot(key, children.Count == 0 ? null : children, true));
        }
    }

    public class DatabaseReference : Query
    {
        internal DatabaseReference(FirebaseDatabase db, string[] path) : base(db, path)
        {
        }

        public DatabaseReference Child(string child)
        {
            return new DatabaseReference(db, path.Concat(child.Split('/')).ToArray());
        }

        public Task SetRawJsonValueAsync(string json)
        {
            using (var doc = JsonDocument.Parse(json))
            {
                Set(FromJson(doc.RootElement));
            }
            return Task.CompletedTask;
        }

        public Task SetValueAsync(object value)
        {
            Set(value is int i ? (long)i : value);
            return Task.CompletedTask;
        }

        private void Set(object value)
        {
            var node = db.root;
            for (int i = 0; i < path.Length - 1; i++)
            {
                if (!(node.TryGetValue(path[i], out var next) && next is Dictionary<string, object> d))
                {
                    node[path[i]] = d = new Dictionary<string, object>();
                }
                node = d;
            }
            if (value == null)
            {
                node.Remove(path[path.Length - 1]);
            }
            else
            {
                node[path[path.Length - 1]] = value;
            }
        }

        private static object FromJson(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    return e.EnumerateObject().ToDictionary(p => p.Name, p => FromJson(p.Value));
                case JsonValueKind.Array:
                    // Arrays become maps keyed "0", "1" and so on, and Value returns that map,
                    // while the Firebase SDK returns a List for such keys.
                    return e.EnumerateArray().Select((x, i) => (i, x)).ToDictionary(p => p.i.ToString(), p => FromJson(p.x));
                case JsonValueKind.Number:
                    return e.TryGetInt64(out var l) ? (object)l : e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                case JsonValueKind.String:
                    return e.GetString();
                default:
                    return null;
            }
        }
    }

    public class DataSnapshot
    {
        private readonly object node;
        private readonly List<KeyValuePair<string, object>> ordered;

        internal DataSnapshot(string key, object node)
        {
            Key = key;
            this.node = node;
            if (node is Dictionary<string, object> d)
            {
                // Unqueried children keep the dictionary's order here, while Firebase lists them
                // by key.
                ordered = d.ToList();
            }
        }

        internal DataSnapshot(string key, List<KeyValuePair<string, object>> children, bool isQuery)
        {
            Key = key;
            ordered = children;
            node = children == null ? null : children.ToDictionary(kv => kv.Key, kv => kv.Value);
        }

        public string Key { get; }

        public bool Exists
        {
            get { return node != null; }
        }

        public object Value
        {
            get { return node; }
        }

        public long ChildrenCount
        {
            get { return ordered == null ? 0 : ordered.Count; }
        }

        public IEnumerable<DataSnapshot> Children
        {
            get { return ordered == null ? Enumerable.Empty<DataSnapshot>() : ordered.Select(kv => new DataSnapshot(kv.Key, kv.Value)); }
        }
    }
}
