// Stand-in for the phone's System.Device.Location.GeoCoordinate (a point with altitude, accuracy,
// speed and course; great-circle distances) and the ToGeoCoordinate() conversion from a
// Windows.Devices.Geolocation.Geocoordinate.
using System.Globalization;
using Windows.Devices.Geolocation;

namespace System.Device.Location
{
    public class GeoCoordinate : IEquatable<GeoCoordinate>
    {
        /// <summary>
        /// Mean earth radius for GetDistanceTo. The phone's GeoCoordinate uses 6376500 m, so
        /// distances here come out about 0.09% shorter than on the device.
        /// </summary>
        internal const double EarthRadius = 6371000;

        private double latitude = double.NaN, longitude = double.NaN, horizontalAccuracy = double.NaN,
            verticalAccuracy = double.NaN, speed = double.NaN, course = double.NaN;

        /// <summary>An unknown point: every value is NaN.</summary>
        public GeoCoordinate() { Altitude = double.NaN; }

        public GeoCoordinate(double latitude, double longitude) : this()
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public GeoCoordinate(double latitude, double longitude, double altitude, double horizontalAccuracy,
            double verticalAccuracy, double speed, double course) : this(latitude, longitude)
        {
            Altitude = altitude;
            HorizontalAccuracy = horizontalAccuracy;
            VerticalAccuracy = verticalAccuracy;
            Speed = speed;
            Course = course;
        }

        /// <summary>Degrees, -90 to 90 (or NaN); other values throw.</summary>
        public double Latitude { get => latitude; set => latitude = Check(value, -90, 90, nameof(Latitude)); }

        /// <summary>Degrees, -180 to 180 (or NaN); other values throw.</summary>
        public double Longitude { get => longitude; set => longitude = Check(value, -180, 180, nameof(Longitude)); }

        /// <summary>Metres.</summary>
        public double Altitude { get; set; }

        public double HorizontalAccuracy
        {
            get => horizontalAccuracy;
            set => horizontalAccuracy = Check(value == 0 ? double.NaN : value, 0, double.MaxValue, nameof(HorizontalAccuracy));
        }

        public double VerticalAccuracy
        {
            get => verticalAccuracy;
            set => verticalAccuracy = Check(value == 0 ? double.NaN : value, 0, double.MaxValue, nameof(VerticalAccuracy));
        }

        /// <summary>Metres per second, NaN when unknown.</summary>
        public double Speed { get => speed; set => speed = Check(value, 0, double.MaxValue, nameof(Speed)); }

        /// <summary>Degrees clockwise from north, NaN when unknown.</summary>
        public double Course { get => course; set => course = Check(value, 0, 360, nameof(Course)); }

        /// <summary>
        /// This is internal here, while the phone's class makes IsUnknown public. It also counts a
        /// point as unknown when either latitude or longitude is NaN; the phone's version needs
        /// both to be NaN.
        /// </summary>
        internal bool IsUnknown => double.IsNaN(Latitude) || double.IsNaN(Longitude);

        /// <summary>Great-circle (haversine) distance in metres.</summary>
        public double GetDistanceTo(GeoCoordinate other)
        {
            if (other == null) throw new ArgumentNullException(nameof(other));
            if (IsUnknown || other.IsUnknown)
                throw new ArgumentException("Latitude or longitude is not a number.");
            double rad = Math.PI / 180, dLat = (other.Latitude - Latitude) * rad, dLon = (other.Longitude - Longitude) * rad;
            double h = Math.Pow(Math.Sin(dLat / 2), 2)
                + Math.Cos(Latitude * rad) * Math.Cos(other.Latitude * rad) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 2 * EarthRadius * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }

        /// <summary>Initial great-circle bearing to the other point, 0 to 360 degrees.</summary>
        internal double GetBearingTo(GeoCoordinate other)
        {
            double rad = Math.PI / 180, lat1 = Latitude * rad, lat2 = other.Latitude * rad, dLon = (other.Longitude - Longitude) * rad;
            double y = Math.Sin(dLon) * Math.Cos(lat2);
            double x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLon);
            return (Math.Atan2(y, x) / rad + 360) % 360;
        }

        /// <summary>Two coordinates are equal when latitude and longitude are.</summary>
        public bool Equals(GeoCoordinate other) =>
            other is not null && Latitude.Equals(other.Latitude) && Longitude.Equals(other.Longitude);

        public override bool Equals(object obj) => Equals(obj as GeoCoordinate);

        public override int GetHashCode() => HashCode.Combine(Latitude, Longitude);

        public static bool operator ==(GeoCoordinate left, GeoCoordinate right) =>
            ReferenceEquals(left, right) || (left is not null && left.Equals(right));

        public static bool operator !=(GeoCoordinate left, GeoCoordinate right) => !(left == right);

        /// <summary>"lat, lon" in invariant digits, or "Unknown".</summary>
        public override string ToString() => IsUnknown
            ? "Unknown"
            : string.Format(CultureInfo.InvariantCulture, "{0:0.######}, {1:0.######}", Latitude, Longitude);

        private static double Check(double value, double min, double max, string name)
        {
            if (!double.IsNaN(value) && (value < min || value > max))
                throw new ArgumentOutOfRangeException(name, value, name + " must be between " + min + " and " + max + ".");
            return value;
        }
    }

    public static class GeoCoordinateExtensions
    {
        /// <summary>Missing values (null) become NaN.</summary>
        public static GeoCoordinate ToGeoCoordinate(this Geocoordinate coordinate)
        {
            if (coordinate == null) throw new ArgumentNullException(nameof(coordinate));
            return new GeoCoordinate(coordinate.Latitude, coordinate.Longitude, coordinate.Altitude ?? double.NaN,
                coordinate.Accuracy, coordinate.AltitudeAccuracy ?? double.NaN,
                coordinate.Speed ?? double.NaN, coordinate.Heading ?? double.NaN);
        }
    }
}
