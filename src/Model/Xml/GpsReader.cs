/*
 * Base for the route importers. Read clears the result list, parses the string and lets the
 * subclass's ReadRootStartElement find the waypoints. While reading one waypoint, a subclass fills
 * the protected per-waypoint fields and then calls GetWaypoint to build a Waypoint from them.
 * SetDefaultValues has to run before each waypoint so that most of the previous waypoint's values
 * are cleared.
 */
namespace CarTracking.Model.Xml
{
    using CarTracking.Extensions;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    public abstract class GpsReader : Reader
    {
        protected string waypointElementName;
        protected IList<Waypoint> waypoints = new List<Waypoint>();

        protected DateTime  absoluteTime;
        protected double altitude;
        protected int distance;
        protected double elapsedSeconds;
        protected double latitude;
        protected double longitude;
        protected string pin;
        protected AccentColor pinColor;
        protected double speed;

        protected abstract void ReadRootStartElement(XmlReader reader, string elementName);
        protected abstract Waypoint ReadWaypoint(XmlReader reader);

        protected Waypoint GetWaypoint()
        {
            Waypoint waypoint = new Waypoint()
            {
                AbsoluteTime = absoluteTime,
                Altitude = altitude,
                Distance = distance,
                Latitude = latitude,
                Longitude = longitude,
                ElapsedSeconds = elapsedSeconds,
                Speed = speed,
            };

            // A Pin is attached only when a name was read for this waypoint.
            if (pin != null)
            {
                waypoint.Pin = new Pin(pin, pinColor);
            }

            return waypoint;
        }

        public IList<Waypoint> Read(string xml)
        {
            ResetWaypoints();
            using (StringReader stringReader = new StringReader(xml))
            {
                using (XmlReader reader = XmlReader.Create(stringReader))
                {
                    ReadElement(reader, null, ReadRootStartElement);
                }
            }
            // This is the same list instance that the next Read clears.
            return waypoints;
        }

        private void ResetWaypoints()
        {
            waypoints.Clear();
        }

        /// <summary>
        /// distance is not reset here, so a waypoint without its own distance keeps the previous
        /// waypoint's value. The time defaults to the current UTC time.
        /// </summary>
        protected void SetDefaultValues()
        {
            absoluteTime = DateTime.UtcNow;
            altitude = 0.0;
            latitude = 0.0;
            longitude = 0.0;
            pin = null;
            pinColor = AccentColor.Black;
            speed = 0.0;
            elapsedSeconds = 0.0;
        }
    }
}
