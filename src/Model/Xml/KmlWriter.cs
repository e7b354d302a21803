/*
 * Exports a route as KML. The document opens a kml root in the KML 2.2 namespace with a single
 * Folder. Each waypoint becomes a Placemark with a name, a Point, a TimeStamp, a description in
 * the chosen unit, and ExtendedData carrying the raw metric values that KmlReader reads back.
 */
namespace CarTracking.Model.Xml
{
    using CarTracking.Common;
    using CarTracking.Resources;
    using CarTracking.Units;
    using System;
    using System.Globalization;
    using System.IO.IsolatedStorage;
    using System.Text;
    using System.Xml;

    public class KmlWriter : GpsWriter
    {
        protected override void WriteEndDocument(XmlWriter writer)
        {
            // Closes Folder and kml, opened in WriteStartDocument, before the base ends the
            // document and flushes.
            writer.WriteEndElement();
            writer.WriteEndElement();
            base.WriteEndDocument(writer);
        }

        protected override void WriteStartDocument(XmlWriter writer)
        {
            base.WriteStartDocument(writer);
            writer.WriteStartElement("kml", "http://www.opengis.net/kml/2.2");
            writer.WriteStartElement("Folder");
        }

        protected override void WriteWaypoint(XmlWriter writer, Waypoint waypoint, Unit unit)
        {
            string coordinates = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", waypoint.Longitude, waypoint.Latitude, waypoint.Altitude);
            // These unit-converted, rounded values appear only in the description text;
            // ExtendedData below stores the unconverted ones.
            double distance = Math.Round(lengthConverter.ConvertFromMetric(waypoint.Distance, unit), 1);
            double speed = Math.Round(speedConverter.ConvertFromMetric(waypoint.Speed, unit));
            string name;
            writer.WriteStartElement("Placemark");
            // waypoint.Pin must not be null. A pin whose Id is not 1 is named by its title.
            // Otherwise the name comes from the position: index 7 gives "WPT007" and index 1234
            // gives "WPT1234".
            if (waypoint.Pin.Id != 1)
            {
                name = waypoint.Pin.Title;
            }
            else
            {
                name = string.Format("WPT{0:000}", waypointIndex);
            }
            writer.WriteElementString("name", name);
            writer.WriteStartElement("Point");
            writer.WriteElementString("coordinates", coordinates);
            writer.WriteEndElement();
            writer.WriteStartElement("TimeStamp");
            writer.WriteElementString("when", UtcFormat(waypoint.AbsoluteTime));
            writer.WriteEndElement();
            // use $[xxx] to use name-value pairs
            string description = new StringBuilder()
                .AppendFormat("{0} = {1} {2}", AppResources.Distance, distance, lengthConverter.GetUnitName(unit))
                    .AppendLine()
                .AppendFormat("{0} = $[elapsedTime]", AppResources.ElapsedTime)
                    .AppendLine()
                .AppendFormat("{0} = {1} {2}", AppResources.Speed, speed, speedConverter.GetUnitName(unit))
                .ToString();
            // KML viewers fill $[elapsedTime] from the Data element of that name written below, so
            // the two names have to stay the same.
            writer.WriteElementString("description", description);
            writer.WriteStartElement("ExtendedData");
            writer.WriteStartElement("Data");
            writer.WriteAttributeString("name", "distance");
            // Written as metric values without unit conversion, so a round trip through KmlReader
            // does not depend on the unit chosen for the description.
            writer.WriteElementString("value", WriteDouble(waypoint.Distance, "F0"));
            writer.WriteEndElement();
            writer.WriteStartElement("Data");
            writer.WriteAttributeString("name", "elapsedTime");
            writer.WriteElementString("value", TimeHelper.Format(waypoint.ElapsedSeconds));
            writer.WriteEndElement();
            writer.WriteStartElement("Data");
            writer.WriteAttributeString("name", "speed");
            writer.WriteElementString("value", WriteDouble(waypoint.Speed, "F0"));
            writer.WriteEndElement();
            // Pin color is written only for pins whose Id is not 1; without it, KmlReader keeps
            // its default of Black.
            if (waypoint.Pin.Id != 1)
            {
                writer.WriteStartElement("Data");
                writer.WriteAttributeString("name", "pinColor");
                writer.WriteElementString("value", waypoint.Pin.Color.ToString());
                writer.WriteEndElement();
            }
            // Closes ExtendedData and then Placemark.
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }
}
