/*
 * Imports a route from the KML that KmlWriter produces. The walk goes from kml to Folder to each
 * Placemark, and each Placemark's subtree becomes one waypoint. Coordinates come from Point and
 * time from TimeStamp. Distance, elapsed time, speed and pin color come from ExtendedData, which
 * holds metric values whatever the export unit; the description text is ignored. Element names are
 * compared exactly as written, including any prefix.
 */
namespace CarTracking.Model.Xml
{
    using CarTracking.Extensions;
    using System;
    using System.Xml;

    public class KmlReader : GpsReader
    {
        /// <summary>
        /// Name attribute of the Data element being read; it decides which field the following
        /// &lt;value&gt; text fills.
        /// </summary>
        private string attributeName;

        public KmlReader() : base()
        {
            waypointElementName = "Placemark";
        }

        private void ReadExtendedDataStartElement(XmlReader reader, string elementName)
        {
            if (elementName == "Data")
            {
                attributeName = reader.GetAttribute("name");
            }
        }

        private void ReadExtendedContent(XmlReader reader, string elementName)
        {
            switch (attributeName)
            {
                case "distance":
                    // Accepts integers only: the writer's F0 text such as "1234" parses, while
                    // "1234.5" would leave 0. TimeSpan.TryParse below likewise leaves zero on bad
                    // text.
                    int.TryParse(reader.Value, out distance);
                    break;

                case "elapsedTime":
                    TimeSpan timeSpan; TimeSpan.TryParse(reader.Value, out timeSpan);
                    elapsedSeconds = timeSpan.TotalSeconds;
                    break;

                case "speed":
                    speed = ReadDouble(reader.Value);
                    break;

                case "pinColor":
                    // Case-sensitive match against the AccentColor names, which KmlWriter writes
                    // with ToString.
                    Enum.TryParse(reader.Value, out pinColor);
                    break;
            }
        }

        private void ReadFolderStartElement(XmlReader reader, string elementName)
        {
            if (elementName == "Folder")
            {
                // Uses the same reader, which here is the kml subtree, so the Placemark search
                // runs to the end of the kml element.
                ReadElement(reader, null, ReadPlacemarkStartElement);
            }
        }

        private void ReadPointContent(XmlReader reader, string elementName)
        {
            if (elementName == "coordinates")
            {
                // KML order is longitude, latitude, altitude: "10.5,20.25,100" gives longitude
                // 10.5, latitude 20.25 and altitude 100. Text with fewer than three parts leaves
                // all three at 0.
                string[] coordinates = reader.Value.Split(new char[] { ',' }, 3);
                if (coordinates.Length == 3)
                {
                    longitude = ReadDouble(coordinates[0]);
                    latitude = ReadDouble(coordinates[1]);
                    altitude = ReadDouble(coordinates[2]);
                }
            }
        }

        private void ReadUnitContent(XmlReader reader, string elementName)
        {
        }

        private void ReadTimeStampContent(XmlReader reader, string elementName)
        {
            if (elementName == "when")
            {
                absoluteTime = ReadDateTime(reader.Value);
            }
        }

        protected override void ReadRootStartElement(XmlReader reader, string elementName)
        {
            if (elementName == "kml")
            {
                ReadElement(reader.ReadSubtree(), null, ReadFolderStartElement);
            }
        }

        protected override Waypoint ReadWaypoint(XmlReader reader)
        {
            ReadElement(reader, ReadPlacemarkContent, ReadPlacemarkElements);
            return GetWaypoint();
        }

        private void ReadPlacemarkElements(XmlReader reader, string elementName)
        {
            switch (elementName)
            {
                case "Point":
                    ReadElement(reader.ReadSubtree(), ReadPointContent);
                    break;

                case "TimeStamp":
                    ReadElement(reader.ReadSubtree(), ReadTimeStampContent);
                    break;

                case "ExtendedData":
                    ReadElement(reader.ReadSubtree(), ReadExtendedContent, ReadExtendedDataStartElement);
                    break;
            }
        }

        private void ReadPlacemarkStartElement(XmlReader reader, string elementName)
        {
            if (elementName == "Placemark")
            {
                // Resets the fields first so that the previous Placemark's values are not carried
                // into this one.
                SetDefaultValues();
                var waypoint = ReadWaypoint(reader.ReadSubtree());
                waypoints.Add(waypoint);
            }
        }

        private void ReadPlacemarkContent(XmlReader reader, string elementName)
        {
            if (elementName == "name")
            {
                pin = reader.Value;
            }
        }
    }
}
