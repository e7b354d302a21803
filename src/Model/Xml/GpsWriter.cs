/*
 * Base for the route exporters, built as a template. Write numbers the waypoints from 1, calls
 * WriteStartDocument, then WriteWaypoint for each point, then WriteEndDocument. Subclasses
 * override these hooks to add their own wrapping elements.
 */
namespace CarTracking.Model.Xml
{
    using CarTracking.Units;
    using System;
    using System.Collections.Generic;
    using System.IO.IsolatedStorage;
    using System.Xml;
    
    public abstract class GpsWriter : Writer
    {
        protected int waypointIndex;
        
        /// <summary>
        /// Uses TimeSpan's default format; for example, 37,230,000,000 ticks gives "01:02:03".
        /// </summary>
        protected string TimeFormat(long ticks)
        {
            var timeSpan = TimeSpan.FromTicks(ticks);
            return timeSpan.ToString();
        }

        public virtual void Write(IsolatedStorageFileStream stream, IList<Waypoint> waypoints, Unit unit)
        {
            waypointIndex = 1;
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                WriteStartDocument(writer);
                for (int i = 0; i < waypoints.Count; i++)
                {
                    WriteWaypoint(writer, waypoints[i], unit);
                    // WriteWaypoint reads waypointIndex as the 1-based position of the current
                    // point, so the increment has to follow the call.
                    waypointIndex++;
                }
                WriteEndDocument(writer);
            }
        }

        protected virtual void WriteEndDocument(XmlWriter writer)
        {
            writer.WriteEndDocument();
            writer.Flush();
        }

        protected virtual void WriteStartDocument(XmlWriter writer)
        {
            writer.WriteStartDocument();
        }

        protected abstract void WriteWaypoint(XmlWriter writer, Waypoint waypoint, Unit unit);
    }
}
