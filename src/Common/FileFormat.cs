/*
 * Lists the three file formats: XML, GPX and KML.
 */
namespace CarTracking.Common
{
    public enum FileFormat
    {
        Xml,
        Gpx,
        Kml
    }
}
