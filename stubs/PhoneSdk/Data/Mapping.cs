// Stand-in for System.Data.Linq.Mapping's TableAttribute, ColumnAttribute and AssociationAttribute (LINQ to SQL's attribute mapping): the properties the app's entities set, read by EntityMeta.
using System;

namespace System.Data.Linq.Mapping
{
    /// <summary>Marks an entity class as a table; Name defaults to the class name.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class TableAttribute : Attribute { public string Name { get; set; } }

    /// <summary>A stored member. Storage names a field that is read and written instead of the property.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class ColumnAttribute : Attribute
    {
        public string Name { get; set; }
        public string Storage { get; set; }
        public string DbType { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool IsDbGenerated { get; set; }
    }

    /// <summary>
    /// A link to rows of another table: ThisKey (a member of this entity, the primary key when
    /// omitted) matches OtherKey (a member of the other entity, its primary key when omitted).
    /// Storage names the EntityRef or EntitySet field that holds the related rows.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class AssociationAttribute : Attribute
    {
        public string Name { get; set; }
        public string Storage { get; set; }
        public string ThisKey { get; set; }
        public string OtherKey { get; set; }
        public bool IsForeignKey { get; set; }
    }
}
