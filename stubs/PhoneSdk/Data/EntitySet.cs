// Stand-in for System.Data.Linq's EntitySet<T> and EntityRef<T> (LINQ to SQL's association holders): the DataContext fills them with the stored related rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Data.Linq
{
    internal interface IEntityRef { object Entity { get; } object With(object entity); }

    /// <summary>Sync keeps the items that pass keep, then appends the related rows not yet held, without callbacks.</summary>
    internal interface IEntitySet { IEnumerable<object> Items { get; } void Sync(IEnumerable<object> related, Func<object, bool> keep); }

    /// <summary>Holds the one entity on the foreign-key side of an association.</summary>
    public struct EntityRef<TEntity> : IEntityRef where TEntity : class
    {
        private TEntity entity;
        public EntityRef(TEntity entity) { this.entity = entity; }
        public TEntity Entity { get { return entity; } set { entity = value; } }

        object IEntityRef.Entity => entity;
        object IEntityRef.With(object e) => new EntityRef<TEntity>((TEntity)e);
    }

    /// <summary>
    /// The many side of an association. Entities are compared by reference. Add, Insert, Remove,
    /// Clear and the indexer call the onAdd and onRemove actions given to the constructor; adding
    /// an entity already held does nothing.
    /// </summary>
    public sealed class EntitySet<TEntity> : IList<TEntity>, IEntitySet where TEntity : class
    {
        private readonly Action<TEntity> onAdd;
        private readonly Action<TEntity> onRemove;
        private List<TEntity> items = new List<TEntity>();

        public EntitySet() { }
        public EntitySet(Action<TEntity> onAdd, Action<TEntity> onRemove) { this.onAdd = onAdd; this.onRemove = onRemove; }

        public int Count => items.Count;
        public bool IsReadOnly => false;

        public TEntity this[int index]
        {
            get { return items[index]; }
            set
            {
                var old = items[index];
                if (ReferenceEquals(old, value)) return;
                ArgumentNullException.ThrowIfNull(value);
                items[index] = value;
                onRemove?.Invoke(old);
                onAdd?.Invoke(value);
            }
        }

        public int IndexOf(TEntity entity) => items.FindIndex(e => ReferenceEquals(e, entity));
        public bool Contains(TEntity entity) => IndexOf(entity) >= 0;
        public void Add(TEntity entity) => Insert(items.Count, entity);

        public void Insert(int index, TEntity entity)
        {
            ArgumentNullException.ThrowIfNull(entity);
            if (!Contains(entity)) { items.Insert(index, entity); onAdd?.Invoke(entity); }
        }

        public void AddRange(IEnumerable<TEntity> collection) { foreach (var e in collection.ToList()) Add(e); }

        /// <summary>Replaces the contents with entitySource; assigning the set to itself does nothing.</summary>
        public void Assign(IEnumerable<TEntity> entitySource)
        {
            if (ReferenceEquals(entitySource, this)) return;
            var source = entitySource?.ToList() ?? new List<TEntity>();
            Clear();
            AddRange(source);
        }

        public bool Remove(TEntity entity) { int i = IndexOf(entity); if (i >= 0) RemoveAt(i); return i >= 0; }
        public void RemoveAt(int index) { var e = items[index]; items.RemoveAt(index); onRemove?.Invoke(e); }

        public void Clear() { while (items.Count > 0) RemoveAt(items.Count - 1); }

        public void CopyTo(TEntity[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public IEnumerator<TEntity> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        IEnumerable<object> IEntitySet.Items => items.ToList();

        void IEntitySet.Sync(IEnumerable<object> related, Func<object, bool> keep)
        {
            // A new list, so an enumeration running on another thread is not disturbed.
            var next = items.Where(e => keep(e)).ToList();
            var held = new HashSet<object>(next, ReferenceEqualityComparer.Instance);
            foreach (TEntity r in related)
                if (held.Add(r)) next.Add(r);
            items = next;
        }
    }
}
