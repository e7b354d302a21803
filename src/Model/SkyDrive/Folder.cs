/*
 * A SkyDrive folder with a child count and a settable list of the items it contains.
 */
using System.Collections.Generic;

namespace CarTracking.Model.SkyDrive
{
    public class Folder : Object
    {
        /// <summary>
        /// Sets only id and name; the other inherited values keep their defaults.
        /// </summary>
        public Folder(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public Folder(string id, string parentId, string name, int size, int count, string access, System.DateTime updated) : base(id, parentId, name, size, access, updated)
        {
            Count = count;
        }

        public int Count { get; set; }

        public IList<Object> Items { get; set; }
    }
}
