/*
 * Imports one trip from a <trip> document. Read resets every field to its default, walks to
 * <trip>, reads its unit attribute and then reads the rest of the document. Each child element's
 * text is converted to metric and stored in a field, and a nested <car> subtree goes to
 * CarReader.ReadCar. GetTrip then checks the collected values and builds the Trip. A missing
 * element keeps its default, and only the title, fuel price and car can make the import fail.
 */
namespace CarTracking.Model.Xml
{
    using CarTracking.Common;
    using CarTracking.Units;
    using System;
    using System.IO;
    using System.Xml;

    public class TripReader : Reader
    {
        private double avgSpeed;
        private Car car;
        private CarReader carReader;
        private DateTime created;
        private int distance;
        private TimeSpan elapsedTime;
        private double fuelPrice;
        private Icon icon;
        private double maxSpeed;
        private string title;
        private TripType type;
        private Unit unit;

        public TripReader() : base()
        {
            carReader = new CarReader();
        }

        private Trip GetTrip()
        {
            // Throws XmlException when the title is blank, when no car was read, or when the fuel
            // price after conversion to metric lies outside Trip.MinFuelPrice to
            // Trip.MaxFuelPrice. A file without a fuelPrice element therefore fails, because the
            // default of 0 is below 1.
            if (!string.IsNullOrWhiteSpace(title) &&
                fuelPrice >= Trip.MinFuelPrice &&
                fuelPrice <= Trip.MaxFuelPrice &&
                car != null)
            {
                return new Trip()
                {
                    Created = created,
                    Title = title,
                    Icon = icon,
                    FuelPrice = fuelPrice,
                    Type = type,
                    Car = car,
                    ElapsedSeconds = elapsedTime.TotalSeconds,
                    Distance = distance,
                    MaxSpeed = maxSpeed,
                    AvgSpeed = avgSpeed,
                };
            }
            else
            {
                throw new XmlException();
            }
        }

        public Trip Read(string xml)
        {
            SetDefaultValues();
            
            using (StringReader stringReader = new StringReader(xml))
            {
                using (XmlReader reader = XmlReader.Create(stringReader))
                {
                    ReadElement(reader, null, ReadTripStartElement);
                }
            }
            return GetTrip();
        }

        private void ReadTripContent(XmlReader reader, string elementName)
        {
            switch(elementName)
            {
                case "title":                    
                    // ReadContentAsString consumes the text and leaves the reader on the closing
                    // tag, which the outer loop then steps past.
                    title = reader.ReadContentAsString();
                    break;

                case "created":
                    created = ReadDateTime(reader.ReadContentAsString());
                    break;

                case "type":
                    Enum.TryParse(reader.ReadContentAsString(), true, out type);
                    break;

                case "icon":
                    Enum.TryParse(reader.ReadContentAsString(), true, out icon);
                    break;

                case "fuelPrice":
                    fuelPrice = fuelPriceConverter.ConvertToMetric(ReadDouble(reader.ReadContentAsString()), unit);
                    break;

                case "elapsedTime":
                    // Bad text leaves elapsedTime at zero; "01:30:00" gives 5400 seconds in
                    // GetTrip.
                    TimeSpan.TryParse(reader.ReadContentAsString(), out elapsedTime);
                    break;

                case "distance":
                    // The cast truncates the metric value, so 1234.9 meters becomes 1234.
                    distance = (int)lengthConverter.ConvertToMetric(ReadDouble(reader.Value), unit);
                    break;

                case "maxSpeed":
                    maxSpeed = speedConverter.ConvertToMetric(ReadDouble(reader.ReadContentAsString()), unit);
                    break;

                case "avgSpeed":
                    avgSpeed = speedConverter.ConvertToMetric(ReadDouble(reader.ReadContentAsString()), unit);
                    break;
            }
        }

        private void ReadTripStartElement(XmlReader reader, string elementName)
        {
            if (elementName == "trip")
            {
                Enum.TryParse(reader.GetAttribute("unit"), true, out unit);
                // Continues on the same reader, so this loop reads to the end of the document. The
                // text handler receives the trip fields and the start handler receives the car.
                ReadElement(reader, ReadTripContent, ReadTripSubElements);
            }
        }

        private void ReadTripSubElements(XmlReader reader, string elementName)
        {
            if (elementName == "car")
            {
                // The car subtree is consumed here, so its name and consumption text never reach
                // ReadTripContent. An invalid car makes ReadCar throw XmlException.
                car = carReader.ReadCar(reader.ReadSubtree());
            }
        }

        private void SetDefaultValues()
        {
            avgSpeed = 0.0;
            car = null;
            created = DateTime.UtcNow;
            distance = 0;
            elapsedTime = TimeSpan.FromTicks(0);
            fuelPrice = 0.0;
            icon = Icon.Default;
            maxSpeed = 0.0;
            title = "";
            type = TripType.Private;
        }
    }
}
