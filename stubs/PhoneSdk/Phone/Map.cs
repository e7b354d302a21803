using System;
using System.Windows;

namespace Microsoft.Phone.Maps.Controls
{
    using System.Device.Location;

    // Stand-in for the phone's map control: it draws nothing; it holds the view's centre and zoom and
    // turns a point of its viewport into a coordinate around the centre.
    public class Map : FrameworkElement
    {
        public GeoCoordinate Center { get; set; } = new GeoCoordinate(0, 0);

        public double ZoomLevel { get; set; } = 1;

        /// <summary>Web-mercator scale: 256 pixels span the world at zoom level 0.</summary>
        public GeoCoordinate ConvertViewportPointToGeoCoordinate(Point point)
        {
            var size = 256 * Math.Pow(2, ZoomLevel);
            var x = (Center.Longitude + 180) / 360 * size + point.X;
            var sin = Math.Sin(Center.Latitude * Math.PI / 180);
            var y = (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * size + point.Y;
            var latitude = 90 - 360 * Math.Atan(Math.Exp((y / size - 0.5) * 2 * Math.PI)) / Math.PI;
            return new GeoCoordinate(latitude, x / size * 360 - 180);
        }
    }
}
