/*
 * Imports a list of cars from an XML document whose <cars> root carries a unit attribute. Read
 * walks to <cars>, reads the unit and then continues over the rest of the document. Each <car> is
 * parsed from its own subtree into the name and consumption fields, validated into a Car and
 * appended, and then the fields are reset. TripReader also calls ReadCar on its own for the car
 * nested in a trip.
 */
namespace CarTracking.Model.Xml
{
    using CarTracking.Units;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    public class CarReader : Reader
    {
        private CarConsumption carConsumption;
        /// <summary>
        /// Read returns this list itself and clears it at the start of the next Read, so a caller
        /// that keeps the result must copy it first.
        /// </summary>
        private IList<Car> cars = new List<Car>();
        private string name;
        private double consumption;
        private Unit unit;

        public CarReader() : base()
        {
            carConsumption = new CarConsumption();
        }

        private Car GetCar()
        {
            // A blank name or a consumption outside 0.1 to 500 throws XmlException. The exception
            // ends the whole import, so Read returns no list at all.
            if (!string.IsNullOrWhiteSpace(name) &&
                consumption >= 0.1 && consumption <= 500)
            {
                return new Car(name, consumption);
            }
            else
            {
                throw new XmlException();
            }
        }

        public IList<Car> Read(string xml)
        {
            ResetCars();
            using (StringReader stringReader = new StringReader(xml))
            {
                using (XmlReader reader = XmlReader.Create(stringReader))
                {
                    ReadElement(reader, null, ReadCarsStartElement);
                }
            }
            return cars;
        }

        public Car ReadCar(XmlReader reader)
        {
            ReadElement(reader, ReadCarContent);
            return GetCar();
        }

        private void ReadCarContent(XmlReader reader, string elementName)
        {
            switch (elementName)
            {
                case "name":
                    name = reader.Value;
                    break;

                case "consumption":
                    consumption = carConsumption.ConvertFromMetric(ReadDouble(reader.Value), unit);
                    break;
            }
        }

        private void ReadCarStartElement(XmlReader reader, string elementName)
        {
            if (elementName == "car")
            {
                Car car = ReadCar(reader.ReadSubtree());
                if (car != null)
                {
                    cars.Add(car);
                }
                SetDefaultValues();
            }
        }

        private void ReadCarsStartElement(XmlReader reader, string elementName)
        {
            if (elementName == "cars")
            {
                Enum.TryParse(reader.GetAttribute("unit"), true, out unit);
                // Continues on the same reader rather than on a subtree. This loop therefore
                // consumes the rest of the document, and the outer loop in Read then ends.
                ReadElement(reader, ReadCarContent, ReadCarStartElement);
            }
        }

        private void ResetCars()
        {
            cars.Clear();
            unit = Unit.Metric;
        }

        private void SetDefaultValues()
        {
            name = "";
            consumption = 0.0;
        }
    }
}
