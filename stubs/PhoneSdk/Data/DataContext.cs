// Stand-in for System.Data.Linq's DataContext (LINQ to SQL over SQL CE on the phone), with ConflictMode and DuplicateKeyException: keeps the rows in memory and in one JSON file in the isolated store.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace System.Data.Linq
{
    public enum ConflictMode { FailOnFirstConflict = 0, ContinueOnConflict = 1 }

    /// <summary>Thrown by SubmitChanges when a row would repeat a primary key or a unique index.</summary>
    public class DuplicateKeyException : InvalidOperationException
    {
        public DuplicateKeyException(object duplicate) : this(duplicate, "Cannot add an entity with a key that is already in use.") { }

        public DuplicateKeyException(object duplicate, string message) : base(message) { Object = duplicate; }
        public object Object { get; }
    }

    /// <summary>
    /// "Data Source=isostore:/Name.sdf" names a file in the application's isolated store. The
    /// derived class's public Table&lt;T&gt; fields are filled here, and an existing file is loaded
    /// at once: each row becomes one entity instance that every query hands out, with its
    /// EntityRef and EntitySet fields holding the related rows. SubmitChanges applies the queued
    /// inserts and deletes, with every change made to loaded entities, and rewrites the file;
    /// if it throws, the file and the stored rows stay as they were and the queued inserts and
    /// deletes are dropped.
    /// </summary>
    public class DataContext
    {
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };

        private readonly object sync = new object();
        private readonly string fileName;
        private readonly Dictionary<Type, TableData> tables = new Dictionary<Type, TableData>();
        private JsonObject stored;   // the file's content as last read or written; null when there is no database
        private long sequence;

        internal sealed class TableData
        {
            public EntityMeta Meta;
            public volatile List<object> Rows = new List<object>();   // replaced, never changed in place
            public HashSet<object> Tracked = new HashSet<object>(ReferenceEqualityComparer.Instance);
            public readonly Dictionary<object, long> Inserts = new Dictionary<object, long>(ReferenceEqualityComparer.Instance);
            public readonly HashSet<object> Deletes = new HashSet<object>(ReferenceEqualityComparer.Instance);
            public void SetRows(List<object> rows) { Rows = rows; Tracked = new HashSet<object>(rows, ReferenceEqualityComparer.Instance); }
            public void ClearPending() { Inserts.Clear(); Deletes.Clear(); }
        }

        public DataContext(string fileOrConnection)
        {
            fileName = FileOf(fileOrConnection);
            foreach (var f in GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (!f.FieldType.IsGenericType || f.FieldType.GetGenericTypeDefinition() != typeof(Table<>)) continue;
                var type = f.FieldType.GetGenericArguments()[0];
                var data = new TableData { Meta = EntityMeta.Of(type) };
                tables[type] = data;
                f.SetValue(this, Activator.CreateInstance(f.FieldType, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { this, data }, null));
            }
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                if (!store.FileExists(fileName) && store.FileExists(fileName + ".tmp")) store.MoveFile(fileName + ".tmp", fileName);   // a write stopped between its delete and move
            if (DatabaseExists()) Load();
        }

        public bool DatabaseExists()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication()) return store.FileExists(fileName);
        }

        /// <summary>Creates the file with every table of this context, empty, at schema version 0.</summary>
        public void CreateDatabase()
        {
            lock (sync)
            {
                if (DatabaseExists()) throw new InvalidOperationException($"Database '{fileName}' already exists.");
                var all = tables.Values.Select(t => KeyValuePair.Create(t.Meta.TableName, (JsonNode)new JsonArray()));
                Reset(Write(new JsonObject { ["version"] = 0, ["identity"] = new JsonObject(), ["tables"] = new JsonObject(all) }));
            }
        }

        public void SubmitChanges() => SubmitChanges(ConflictMode.FailOnFirstConflict);

        /// <summary>
        /// Entities reachable from stored or inserted rows through their associations are inserted
        /// too. New rows get their database-generated keys first, then each foreign key is copied
        /// from the entity its EntityRef holds. Unique keys and indexes and the foreign keys of
        /// deleted rows are checked before anything is written. The conflict mode changes nothing.
        /// </summary>
        public void SubmitChanges(ConflictMode failureMode)
        {
            lock (sync)
            {
                if (stored == null) throw NoDatabase();
                var undo = new List<Action>();
                try
                {
                    var inserts = tables.Values.ToDictionary(t => t, t => t.Inserts.OrderBy(kv => kv.Value).Select(kv => kv.Key).ToList());
                    var alive = new HashSet<object>(ReferenceEqualityComparer.Instance);
                    foreach (var t in tables.Values) alive.UnionWith(t.Rows.Where(r => !t.Deletes.Contains(r)).Concat(inserts[t]));
                    for (var pending = new Queue<object>(alive); pending.Count > 0;)
                    {
                        var e = pending.Dequeue();
                        foreach (var o in EntityMeta.Of(e.GetType()).Associations.SelectMany(a => a.Related(e)))
                        {
                            var t = TableOf(o.GetType());
                            if (t.Deletes.Contains(o) || !alive.Add(o)) continue;
                            inserts[t].Add(o);
                            pending.Enqueue(o);
                        }
                    }
                    var identity = (JsonObject)stored["identity"].DeepClone();
                    foreach (var t in tables.Values)
                    {
                        var key = t.Meta.Key;
                        if (key == null || !key.IsDbGenerated || inserts[t].Count == 0) continue;
                        long next = Math.Max((long?)identity[t.Meta.TableName] ?? 0,
                            t.Rows.Select(r => Convert.ToInt64(key.Get(r))).DefaultIfEmpty(0).Max());
                        foreach (var e in inserts[t])
                        {
                            var old = key.Get(e);
                            undo.Add(() => key.Set(e, old));
                            key.Set(e, Convert.ChangeType(++next, key.Type));
                        }
                        identity[t.Meta.TableName] = next;
                    }
                    foreach (var e in alive)
                        foreach (var a in EntityMeta.Of(e.GetType()).Associations.Where(a => a.IsForeignKey && !a.IsSet && a.GetRef(e) != null))
                            if (!Equals(a.ThisKey.Get(e), a.OtherKey.Get(a.GetRef(e)))) a.ThisKey.Set(e, a.OtherKey.Get(a.GetRef(e)));
                    var result = tables.Values.ToDictionary(t => t, t => t.Rows.Where(r => !t.Deletes.Contains(r)).Concat(inserts[t]).ToList());
                    Check(result, inserts);
                    var root = new JsonObject { ["version"] = stored["version"].DeepClone(), ["identity"] = identity, ["tables"] = new JsonObject() };
                    foreach (var (name, rows) in (JsonObject)stored["tables"])
                    {
                        var t = tables.Values.FirstOrDefault(x => x.Meta.TableName == name);
                        root["tables"][name] = t == null ? rows.DeepClone() : new JsonArray(result[t].Select(r => (JsonNode)new JsonObject(
                            t.Meta.Columns.Select(c => KeyValuePair.Create(c.Name, JsonSerializer.SerializeToNode(c.Get(r), c.Type, Json))))).ToArray());
                    }
                    stored = JsonNode.DeepEquals(root, stored) ? root : Write(root);
                    foreach (var t in tables.Values) t.SetRows(result[t]);
                    Link(new HashSet<object>(inserts.Values.SelectMany(i => i), ReferenceEqualityComparer.Instance));
                }
                catch
                {
                    undo.ForEach(u => u());
                    throw;
                }
                finally
                {
                    foreach (var t in tables.Values) t.ClearPending();
                }
            }
        }

        /// <summary>Insert: undoes a queued delete, and does nothing for a row already stored. Delete: drops a queued insert, and ignores an entity that is not stored.</summary>
        internal void Queue(TableData t, object entity, bool insert)
        {
            ArgumentNullException.ThrowIfNull(entity);
            lock (sync)
            {
                if (insert && !t.Deletes.Remove(entity) && !t.Tracked.Contains(entity)) t.Inserts.TryAdd(entity, ++sequence);
                if (!insert && !t.Inserts.Remove(entity) && t.Tracked.Contains(entity)) t.Deletes.Add(entity);
            }
        }

        internal int SchemaVersion { get { lock (sync) return (int?)stored?["version"] ?? throw NoDatabase(); } }

        private Exception NoDatabase() => new InvalidOperationException($"The database file cannot be found. [ Data Source = {fileName} ]");

        /// <summary>Makes the given tables exist (empty when new) and stores the version.</summary>
        internal void UpdateSchema(IEnumerable<Type> addTables, int version)
        {
            lock (sync)
            {
                _ = SchemaVersion;
                var root = (JsonObject)stored.DeepClone();
                foreach (var name in addTables.Select(type => TableOf(type).Meta.TableName))
                    root["tables"][name] ??= new JsonArray();
                root["version"] = version;
                stored = Write(root);
            }
        }

        private void Check(Dictionary<TableData, List<object>> result, Dictionary<TableData, List<object>> inserts)
        {
            foreach (var t in tables.Values)
            {
                if (inserts[t].Count > 0 && stored["tables"][t.Meta.TableName] == null)
                    throw new InvalidOperationException($"The specified table does not exist. [ {t.Meta.TableName} ]");
                foreach (var index in t.Meta.UniqueIndexes.Prepend(new[] { t.Meta.Key }).Where(i => i[0] != null))
                {
                    var seen = new HashSet<string>();
                    foreach (var r in result[t])
                    {
                        var value = string.Join("\u0001", index.Select(c => c.Get(r) is string s ? s.ToUpperInvariant() : Convert.ToString(c.Get(r), System.Globalization.CultureInfo.InvariantCulture) ?? "\u0000"));
                        if (!seen.Add(value))
                            throw new DuplicateKeyException(r, $"A duplicate value cannot be inserted into a unique index. [ Table name = {t.Meta.TableName}, Columns = {string.Join(", ", index.Select(c => c.Name))} ]");
                    }
                }
                foreach (var a in t.Meta.Associations.Where(a => a.IsForeignKey && !a.IsSet))
                {
                    var parent = TableOf(a.OtherType);
                    if (parent.Deletes.Count == 0) continue;
                    var gone = new HashSet<object>(parent.Deletes.Select(p => a.OtherKey.Get(p)));
                    if (result[t].Any(r => gone.Contains(a.ThisKey.Get(r))))
                        throw new InvalidOperationException($"The primary key value cannot be deleted because references to this key still exist. [ Foreign key constraint name = {a.Name} ]");
                }
            }
        }

        private void Load()
        {
            lock (sync)
            {
                JsonObject root;
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                using (var stream = store.OpenFile(fileName, FileMode.Open, FileAccess.Read))
                    root = JsonNode.Parse(stream).AsObject();
                Reset(root);
                foreach (var t in tables.Values)
                {
                    if (root["tables"][t.Meta.TableName] is not JsonArray rows) continue;
                    t.SetRows(rows.Select(row =>
                    {
                        var e = Activator.CreateInstance(t.Meta.Type, true);
                        foreach (var (c, value) in t.Meta.Columns.Select(c => (c, row[c.Name]?.Deserialize(c.Type, Json))))
                            if (value != null || !c.Type.IsValueType || Nullable.GetUnderlyingType(c.Type) != null) c.Set(e, value);
                        return e;
                    }).ToList());
                }
                Link(null);
            }
        }

        /// <summary>
        /// Brings every stored parent's EntitySet in line with the stored rows by key (keeping its
        /// order), and fills the EntityRefs of the given rows that hold nothing (all rows when null).
        /// </summary>
        private void Link(HashSet<object> fillRefsOf)
        {
            foreach (var (t, a) in tables.Values.SelectMany(t => t.Meta.Associations.Select(a => (t, a))))
            {
                var (other, otherKey) = (TableOf(a.OtherType), a.OtherKey);
                var lookup = other.Rows.ToLookup(r => otherKey.Get(r));
                foreach (var (row, key) in t.Rows.Select(r => (r, a.ThisKey.Get(r))))
                {
                    if (a.IsSet)
                        a.GetSet(row).Sync(lookup[key], o => other.Tracked.Contains(o) && Equals(otherKey.Get(o), key));
                    else if (fillRefsOf == null || (fillRefsOf.Contains(row) && a.GetRef(row) == null))
                        a.SetRef(row, lookup[key].FirstOrDefault());
                }
            }
        }

        private void Reset(JsonObject root)
        {
            stored = root;
            foreach (var t in tables.Values) { t.SetRows(new List<object>()); t.ClearPending(); }
        }

        private TableData TableOf(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (tables.TryGetValue(t, out var data)) return data;
            throw new InvalidOperationException($"{type.Name} is not a table of {GetType().Name}.");
        }

        private JsonObject Write(JsonObject root)
        {
            using var store = IsolatedStorageFile.GetUserStoreForApplication();
            var temp = fileName + ".tmp";
            using (var stream = store.CreateFile(temp))
            using (var writer = new Utf8JsonWriter(stream))
                root.WriteTo(writer);
            if (store.FileExists(fileName)) store.DeleteFile(fileName);
            store.MoveFile(temp, fileName);
            return root;
        }

        private static string FileOf(string connection)
        {
            var m = Regex.Match(connection, @"Data Source\s*=\s*([^;]+)", RegexOptions.IgnoreCase);
            return Regex.Replace(m.Success ? m.Groups[1].Value.Trim() : connection, "^isostore:", "", RegexOptions.IgnoreCase).TrimStart('/', '\\');
        }
    }
}
