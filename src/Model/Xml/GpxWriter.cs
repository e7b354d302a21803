/*
 * Writes trips as GPX by filling the base GPS writer's hooks: the document start opens a gpx root,
 * each waypoint becomes a wpt element with standard fields plus an extensions block, and the
 * document end closes the root.
 */
#region

using System.Globalization;
using System.Xml;

using CarTracking.Units;

#endregion

namespace CarTracking.Model.Xml {
	public class GpxWriter : GpsWriter {
			protected override void WriteStartDocument(XmlWriter writer) {
				base.WriteStartDocument(writer);

				writer.WriteStartElement("gpx");
				writer.WriteAttributeString("version", "1.1");
				writer.WriteAttributeString("creator", "Car Tracking");
			}


			/// <summary>
			/// The root is closed before the base end runs, mirroring the start, where the base
			/// runs first.
			/// </summary>
			protected override void WriteEndDocument(XmlWriter writer) {
				writer.WriteFullEndElement();

				base.WriteEndDocument(writer);
			}


			protected override void WriteWaypoint(XmlWriter writer, Waypoint waypoint, Unit unit) {
				string title;

				// Pins with id 1 get a generated name instead, e.g. waypoint index 7 gives
				// "WPT007".
				if (waypoint.Pin.Id != 1)
					title = waypoint.Pin.Title;
				else
					title = string.Format("WPT{0:000}", waypointIndex);

				writer.WriteStartElement("wpt");

					// Invariant culture keeps a dot as decimal separator in any phone locale.
					writer.WriteAttributeString("lat", waypoint.Latitude.ToString(CultureInfo.InvariantCulture));
					writer.WriteAttributeString("lon", waypoint.Longitude.ToString(CultureInfo.InvariantCulture));

					writer.WriteElementString("time", UtcFormat(waypoint.AbsoluteTime));
					writer.WriteElementString("geoidheight", waypoint.Altitude.ToString(CultureInfo.InvariantCulture));
					writer.WriteElementString("desc", title);

					writer.WriteStartElement("extensions");
						writer.WriteElementString("distance", waypoint.Distance.ToString());
						writer.WriteElementString("elapsedTime", Common.TimeHelper.Format(waypoint.ElapsedSeconds));
						writer.WriteElementString("speed", WriteDouble(waypoint.Speed, "F0"));
						if (waypoint.Pin.Id != 1)
							writer.WriteElementString("pinColor", waypoint.Pin.Color.ToString());
					writer.WriteEndElement();

				writer.WriteEndElement();
			}
	}
}
