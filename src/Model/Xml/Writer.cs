/*
 * Base for the XML exporters. It prepares indented writer settings and the unit converters. It
 * also formats numbers and UTC timestamps independently of culture, so the readers can parse the
 * output back.
 */
namespace CarTracking.Model.Xml
{
    using CarTracking.Common;
    using CarTracking.Units;
    using System;
    using System.Globalization;
    using System.Xml;

    public abstract class Writer
    {
        protected CarConsumption carConsumption;
        protected FuelPriceConverter fuelPriceConverter;
        protected LengthConverter lengthConverter;
        protected XmlWriterSettings settings;
        protected SpeedConverter speedConverter;

        public Writer()
        {
            Init();
        }

        private void Init()
        {
            settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "    ";
            carConsumption = new CarConsumption();
            fuelPriceConverter = new FuelPriceConverter();
            lengthConverter = new LengthConverter();
            speedConverter = new SpeedConverter();
        }

        protected string UtcFormat(DateTime dateTime)
        {
            // The trailing Z is a literal and no conversion happens, so the value passed in has to
            // be in UTC already.
            return dateTime.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The invariant culture keeps '.' as the decimal point; with the default F2, 3.14159
        /// becomes "3.14".
        /// </summary>
        protected string WriteDouble(double value, string format = "F2")
        {
            return value.ToString(format, CultureInfo.InvariantCulture);
        }
    }
}
