/*
 * Exports cars as a <cars> document tagged with the chosen unit. Each car becomes a <car> element
 * holding its name and its consumption expressed in that unit.
 */
namespace CarTracking.Model.Xml
{
    using CarTracking.Units;
    using System.Collections;
    using System.IO.IsolatedStorage;
    using System.Xml;

    public class CarWriter : Writer
    {
        public void Write(IsolatedStorageFileStream stream, IList cars, Unit unit)
        {
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("cars");
                writer.WriteAttributeString("unit", unit.ToString());

                for (int i = 0; i < cars.Count; i++)
                {
                    // The list is untyped, so every item has to be a Car or the cast throws.
                    WriteCar(writer, (Car)cars[i], unit);
                }

                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Flush();
            }
        }

        public void WriteCar(XmlWriter writer, Car car, Unit unit)
        {
            writer.WriteStartElement("car");
            writer.WriteElementString("name", car.Name);
            // One decimal place: a converted value of 6.27 is written as "6.3".
            writer.WriteElementString("consumption", WriteDouble(carConsumption.ConvertFromMetric(car.Consumption, unit), "F1"));
            writer.WriteEndElement();
        }
    }
}
