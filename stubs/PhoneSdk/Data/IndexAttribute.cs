// Stand-in for Microsoft.Phone.Data.Linq.Mapping's IndexAttribute (the phone's extra index mapping for LINQ to SQL): a unique index is enforced by DataContext.SubmitChanges.
using System;

namespace Microsoft.Phone.Data.Linq.Mapping
{
    /// <summary>
    /// Columns is a comma-separated list of column names, each optionally followed by ASC or DESC.
    /// When IsUnique is set, no two rows may share the values of those columns (strings compared
    /// ignoring case, as SQL CE's default collation does).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IndexAttribute : Attribute
    {
        public string Columns { get; set; }
        public bool IsUnique { get; set; }
    }
}
