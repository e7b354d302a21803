// Stand-in for Microsoft.Phone.Data.Linq's DatabaseSchemaUpdater and its CreateDatabaseSchemaUpdater extension (the phone's schema upgrade helper for LINQ to SQL): the version and added tables live in the DataContext's file.
using System;
using System.Collections.Generic;
using System.Data.Linq;

namespace Microsoft.Phone.Data.Linq
{
    /// <summary>
    /// DatabaseSchemaVersion starts as the version stored in the database (0 for a new one).
    /// Execute makes the tables given to AddTable exist (a table already there is kept as it is)
    /// and stores DatabaseSchemaVersion, in one write.
    /// </summary>
    public sealed class DatabaseSchemaUpdater
    {
        private readonly DataContext context;
        private readonly List<Type> added = new List<Type>();

        internal DatabaseSchemaUpdater(DataContext context) { this.context = context; DatabaseSchemaVersion = context.SchemaVersion; }

        public int DatabaseSchemaVersion { get; set; }

        public void AddTable<TEntity>() where TEntity : class => added.Add(typeof(TEntity));

        public void Execute()
        {
            context.UpdateSchema(added, DatabaseSchemaVersion);
            added.Clear();
        }
    }

    public static class Extensions
    {
        public static DatabaseSchemaUpdater CreateDatabaseSchemaUpdater(this DataContext dataContext) => new DatabaseSchemaUpdater(dataContext);
    }
}
