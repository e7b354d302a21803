/*
 * Exports one trip as a <trip> document tagged with the chosen unit. It writes the title, the UTC
 * creation time, the type and icon names, the elapsed time text, and the fuel price, distance and
 * speeds converted into that unit. The trip's car follows as a nested <car> written by CarWriter.
 * TripReader reads the same element names back.
 */
namespace CarTracking.Model.Xml
{
    using CarTracking.Common;
    using CarTracking.Resources;
    using CarTracking.Units;
    using System;
    using System.IO.IsolatedStorage;
    using System.Xml;

    public class TripWriter : Writer
    {
        private CarWriter carWriter;

        public TripWriter() : base()
        {
            carWriter = new CarWriter();
        }

        public void Write(IsolatedStorageFileStream stream, Trip trip, Unit unit)
        {
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartDocument();
                WriteTrip(writer, trip, unit);
                writer.WriteEndDocument();
                writer.Flush();
            }
        }

        private void WriteTrip(XmlWriter writer, Trip trip, Unit unit)
        {
            writer.WriteStartElement("trip");
            writer.WriteAttributeString("unit", unit.ToString());
            writer.WriteElementString("title", trip.Title);
            writer.WriteElementString("created", UtcFormat(trip.Created));
            writer.WriteElementString("type", trip.Type.ToString());
            writer.WriteElementString("icon", trip.Icon.ToString());
            // Decimal places differ by field: fuel price uses F2, distance F1 and speeds F0, so an
            // average of 13.6 in the chosen unit is written as "14".
            writer.WriteElementString("fuelPrice", WriteDouble(fuelPriceConverter.ConvertFromMetric(trip.FuelPrice, unit), "F2"));
            writer.WriteElementString("elapsedTime", TimeHelper.Format(trip.ElapsedSeconds));
            writer.WriteElementString("distance", WriteDouble(lengthConverter.ConvertFromMetric(trip.Distance, unit), "F1"));
            writer.WriteElementString("maxSpeed", WriteDouble(speedConverter.ConvertFromMetric(trip.MaxSpeed, unit), "F0"));
            writer.WriteElementString("avgSpeed", WriteDouble(speedConverter.ConvertFromMetric(trip.AvgSpeed, unit), "F0"));
            // trip.Car has to be set, and the nested car uses the same unit as the trip.
            carWriter.WriteCar(writer, trip.Car, unit);
            writer.WriteEndElement();
        }
    }
}
