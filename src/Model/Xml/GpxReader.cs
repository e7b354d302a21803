/*
 * Parses GPX: under a gpx root, each wpt element resets the shared fields, takes lat and lon from
 * its attributes, and fills the rest from child text and an extensions block. Those fields are
 * then turned into a Waypoint that is added to the list.
 */
#region

using System;
using System.Xml;

using CarTracking.Extensions;

#endregion

namespace CarTracking.Model.Xml {
	public class GpxReader : GpsReader {
			public GpxReader() {
				waypointElementName = "wpt";
			}


			protected override void ReadRootStartElement(XmlReader reader, string elementName) {
				if (elementName == "gpx")
					ReadElement(reader.ReadSubtree(), null, ReadWaypointStartElement);
			}


			protected override Waypoint ReadWaypoint(XmlReader reader) {
				ReadElement(reader, ReadWaypointContent, ReadWaypointElements);

				return GetWaypoint();
			}


			private void ReadWaypointContent(XmlReader reader, string elementName) {
				switch (elementName) {
					case "time":
							absoluteTime = ReadDateTime(reader.Value);
							break;


					case "geoidheight":
							altitude = ReadDouble(reader.Value);
							break;


					case "desc":
							pin = reader.Value;
							break;
				}
			}


			private void ReadWaypointElements(XmlReader reader, string elementName) {
				if (elementName == "extensions")
					ReadElement(reader, ReadExtensionsContent, null);
			}


			private void ReadExtensionsContent(XmlReader reader, string elementName) {
				switch (elementName) {
					case "distance":
							// Text that fails to parse sets distance to 0.
							int.TryParse(reader.Value, out distance);
							break;


					case "elapsedTime":
							var elapsedTime = new TimeSpan();
							// A failed parse yields zero, so "01:30:00" gives 5400 seconds and bad
							// text gives 0.
							TimeSpan.TryParse(reader.Value, out elapsedTime);
							elapsedSeconds = elapsedTime.TotalSeconds;
							break;


					case "speed":
							speed = ReadDouble(reader.Value);
							break;


					case "pinColor":
							// Written only for pins other than id 1; on a failed parse the out
							// value is the enum default.
							Enum.TryParse<AccentColor>(reader.Value, out pinColor);
							break;
				}
			}


			/// <summary>
			/// Reset first so a field missing from this wpt does not keep the previous waypoint's
			/// value.
			/// </summary>
			private void ReadWaypointStartElement(XmlReader reader, string elementName) {
				if (elementName != "wpt")
					return;

				SetDefaultValues();

					latitude = ReadDouble(reader.GetAttribute("lat"));
					longitude = ReadDouble(reader.GetAttribute("lon"));

				Waypoint waypoint = ReadWaypoint(reader.ReadSubtree());
				waypoints.Add(waypoint);
			}
	}
}
