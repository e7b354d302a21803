/*
 * Shared base for the XML importers. It owns the unit converters the subclasses use and walks an
 * XmlReader, handing element starts and text nodes to callbacks. It also provides lenient parsers
 * for dates and invariant-culture numbers.
 */
namespace CarTracking.Model.Xml
{
    using CarTracking.Common;
    using CarTracking.Units;
    using System;
    using System.Globalization;
    using System.Xml;

    public class Reader
    {
        protected FuelPriceConverter fuelPriceConverter;
        protected LengthConverter lengthConverter;
        protected SpeedConverter speedConverter;

        public Reader()
        {
            fuelPriceConverter = new FuelPriceConverter();
            lengthConverter = new LengthConverter();
            speedConverter = new SpeedConverter();
        }

        protected DateTime ReadDateTime(string value)
        {
            DateTime result;
            if (!DateTime.TryParse(value, null, DateTimeStyles.AdjustToUniversal, out result))
                result = DateTime.UtcNow;
            return result;
        }

        /// <summary>
        /// Parses with the invariant culture, so '.' is the decimal point, matching
        /// Writer.WriteDouble. Unparseable or empty text yields 0.
        /// </summary>
        protected double ReadDouble(string value)
        {
            double result = 0.0;
            double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
            return result;
        }

        /// <summary>
        /// Reads until the reader ends, which for a ReadSubtree reader means the end of that
        /// element. Text is passed along with the name of the last started element, so for
        /// &lt;name&gt;Blue&lt;/name&gt; the callback gets "Blue" and "name". End elements,
        /// whitespace and other node kinds are skipped.
        /// </summary>
        protected void ReadElement(XmlReader reader, Action<XmlReader, string> readText = null, Action<XmlReader, string> readStartElement = null)
        {
            string elementName = "";
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        elementName = reader.Name;
                        if (readStartElement != null)
                        {
                            readStartElement(reader, elementName);
                        }
                        break;

                    case XmlNodeType.Text:
                        if (readText != null)
                        {
                            readText(reader, elementName);
                        }
                        break;
                }
            }
        }
    }
}
