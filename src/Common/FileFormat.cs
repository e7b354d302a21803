/*
 * Lists the file formats: XML, GPX, KML and the database (Db).
 */
namespace CarTracking.Common
{
    public enum FileFormat
    {
        Xml,
        Gpx,
        Kml,
        Db
    }
}
