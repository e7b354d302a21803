// Stand-in for System.Data.Linq.Mapping's attribute-based MetaModel (how LINQ to SQL reads an entity's mapping): columns, key, associations and unique indexes of one entity type, read once by reflection.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Reflection;
using Microsoft.Phone.Data.Linq.Mapping;

namespace System.Data.Linq
{
    internal sealed class MetaColumn
    {
        public string Name, MemberName;
        public Type Type;
        public bool IsPrimaryKey, IsDbGenerated;
        public Func<object, object> Get;
        public Action<object, object> Set;   // through the Storage field when one is named, so setters' side effects are skipped
    }

    internal sealed class MetaAssociation
    {
        public string Name, OtherKeyName;
        public FieldInfo Storage;
        public bool IsSet, IsForeignKey;
        public Type OtherType;
        public MetaColumn ThisKey;
        public MetaColumn OtherKey => EntityMeta.Of(OtherType).Column(OtherKeyName);
        public object GetRef(object e) => ((IEntityRef)Storage.GetValue(e)).Entity;
        public void SetRef(object e, object other) => Storage.SetValue(e, ((IEntityRef)Storage.GetValue(e)).With(other));

        public IEntitySet GetSet(object e)
        {
            var set = (IEntitySet)Storage.GetValue(e);
            if (set == null) Storage.SetValue(e, set = (IEntitySet)Activator.CreateInstance(Storage.FieldType));
            return set;
        }

        /// <summary>The entities this association currently holds for e.</summary>
        public IEnumerable<object> Related(object e) => IsSet ? GetSet(e).Items : new[] { GetRef(e) }.Where(o => o != null);
    }

    internal sealed class EntityMeta
    {
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
        private static readonly ConcurrentDictionary<Type, EntityMeta> cache = new ConcurrentDictionary<Type, EntityMeta>();

        public readonly Type Type;
        public readonly string TableName;
        public readonly List<MetaColumn> Columns = new List<MetaColumn>();
        public readonly List<MetaAssociation> Associations = new List<MetaAssociation>();
        public readonly List<MetaColumn[]> UniqueIndexes = new List<MetaColumn[]>();
        public readonly MetaColumn Key;

        public static EntityMeta Of(Type type) => cache.GetOrAdd(type, t => new EntityMeta(t));

        private EntityMeta(Type type)
        {
            Type = type;
            TableName = type.GetCustomAttribute<TableAttribute>()?.Name ?? type.Name;
            var assocs = new List<(MemberInfo, AssociationAttribute)>();
            // Most derived first, so a member redeclared with [Column] over a base one wins.
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var m in t.GetMembers(Members).Where(m => m is PropertyInfo || m is FieldInfo))
                {
                    var col = m.GetCustomAttribute<ColumnAttribute>();
                    if (col != null && !Columns.Any(c => c.MemberName == m.Name)) Columns.Add(CreateColumn(m, col));
                    var assoc = m.GetCustomAttribute<AssociationAttribute>();
                    if (assoc != null) assocs.Add((m, assoc));
                }
            }
            // Key is only the first column marked IsPrimaryKey, so an entity with several key
            // columns is keyed on that one column here, unlike LINQ to SQL, which uses all of them
            // as a composite key.
            Key = Columns.FirstOrDefault(c => c.IsPrimaryKey);
            foreach (var (m, a) in assocs)
            {
                var storage = FindField(a.Storage ?? throw new NotSupportedException($"{type.Name}.{m.Name}: an association needs Storage."));
                Associations.Add(new MetaAssociation
                {
                    Name = a.Name ?? m.Name, Storage = storage, IsForeignKey = a.IsForeignKey, ThisKey = Column(a.ThisKey), OtherKeyName = a.OtherKey,
                    IsSet = storage.FieldType.GetGenericTypeDefinition() == typeof(EntitySet<>), OtherType = storage.FieldType.GetGenericArguments()[0],
                });
            }
            foreach (var index in type.GetCustomAttributes<IndexAttribute>().Where(i => i.IsUnique))
                UniqueIndexes.Add(index.Columns.Split(',').Select(c => Column(c.Trim().Split(' ')[0])).ToArray());
        }

        /// <summary>A column by member or column name; null names the primary key.</summary>
        public MetaColumn Column(string name) =>
            name == null ? Key : Columns.FirstOrDefault(c => c.MemberName == name) ?? Columns.FirstOrDefault(c => c.Name == name)
            ?? throw new InvalidOperationException($"{Type.Name} has no column {name}.");

        private FieldInfo FindField(string name)
        {
            for (var t = Type; t != null; t = t.BaseType)
                if (t.GetField(name, Members) is FieldInfo f) return f;
            throw new InvalidOperationException($"{Type.Name} has no field {name}.");
        }

        private MetaColumn CreateColumn(MemberInfo m, ColumnAttribute a)
        {
            var c = new MetaColumn { Name = a.Name ?? m.Name, MemberName = m.Name, IsPrimaryKey = a.IsPrimaryKey, IsDbGenerated = a.IsDbGenerated };
            var storage = a.Storage != null ? FindField(a.Storage) : null;
            var p = m as PropertyInfo;
            var f = storage ?? m as FieldInfo;
            c.Type = p?.PropertyType ?? ((FieldInfo)m).FieldType;
            c.Get = f != null ? f.GetValue : p.GetValue;
            c.Set = f != null ? f.SetValue : p.SetValue;
            return c;
        }
    }
}
