/*
 * A SkyDrive file whose extension is taken from its name during construction.
 */
using System;

namespace CarTracking.Model.SkyDrive
{
    public class File : Object
    {
        public File(string id, string parentId, string name, int size, string access, DateTime updated) : base(id, parentId, name, size, access, updated)
        {
            GetExtension();
        }

        public String Extension { get; private set; }

        private void GetExtension()
        {
            // "trip.kml" gives "kml"; with no dot LastIndexOf returns -1, so the start is 0 and
            // the whole name becomes the extension.
            int lastIndex = Name.LastIndexOf(".") + 1;

            Extension = Name.Substring(lastIndex);
        }
    }
}
