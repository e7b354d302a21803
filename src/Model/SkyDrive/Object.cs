/*
 * Abstract base for SkyDrive items that holds the id, parent id, name, size, access and last
 * update time, which only constructors and subclasses can set.
 */
using System;

namespace CarTracking.Model.SkyDrive
{
    public abstract class Object
    {
        /// <summary>
        /// Leaves every value at its default, for subclasses that fill in only some of them.
        /// </summary>
        public Object()
        { }

        public Object(string id, string parentId, string name, int size, string access, DateTime updated)
        {
            Id = id;
            ParentId = parentId;
            Name = name;
            Size = size;
            Access = access;
            Updated = updated;
        }

        public string Id { get; protected set; }

        public string ParentId { get; protected set; }

        public string Name { get; protected set; }

        public int Size { get; protected set; }

        public string Access { get; protected set; }

        public DateTime Updated { get; protected set; }
    }
}
