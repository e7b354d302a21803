// Stand-in for the phone's Microsoft.Phone.Maps.Services geocoding (GeocodeQuery,
// ReverseGeocodeQuery, MapLocation, LocationInformation, MapAddress). There is no map server:
// places come from the embedded list Places.txt ("Name;Country;lat;lon" a line).
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Microsoft.Phone.Maps.Services
{
    public sealed class MapAddress
    {
        internal MapAddress() { }

        public string City { get; internal set; }

        public string Country { get; internal set; }

        public override string ToString() => City + ", " + Country;
    }

    public sealed class LocationInformation
    {
        internal LocationInformation() { }

        public string Name { get; internal set; }

        /// <summary>How far the point lies from the named place, e.g. "12.3 km from Paris".</summary>
        public string Description { get; internal set; }

        public MapAddress Address { get; internal set; }
    }

    public sealed class MapLocation
    {
        internal MapLocation() { }

        public GeoCoordinate GeoCoordinate { get; internal set; }

        public LocationInformation Information { get; internal set; }

        public override string ToString() =>
            Information.Address + " (" + GeoCoordinate + ")" +
            (string.IsNullOrEmpty(Information.Description) ? "" : ", " + Information.Description);
    }

    /// <summary>Finds places whose name contains SearchTerm, or the point a "lat, lon" term names.</summary>
    public sealed class GeocodeQuery : Query<IList<MapLocation>>
    {
        public string SearchTerm { get; set; }

        /// <summary>Reference point: when known, results are sorted by distance from it.</summary>
        public GeoCoordinate GeoCoordinate { get; set; }

        public int MaxResultCount { get; set; } = 10;

        /// <summary>
        /// The phone's query asks the online map service. This one only searches the embedded place
        /// list. A term that parses as a point gives that single point. Otherwise, names that
        /// contain the term, ignoring case and accents, are ranked by distance from a known
        /// reference point, then prefix matches first, then by name. A MaxResultCount of zero or
        /// less sets no limit.
        /// </summary>
        internal override IList<MapLocation> Execute()
        {
            if (string.IsNullOrWhiteSpace(SearchTerm)) throw new ArgumentException("The search term is empty.");
            var point = Places.ParsePoint(SearchTerm);
            if (point != null) return new List<MapLocation> { Places.Locate(point) };

            var near = GeoCoordinate != null && !GeoCoordinate.IsUnknown ? GeoCoordinate : null;
            var compare = CultureInfo.InvariantCulture.CompareInfo;
            const CompareOptions options = CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace;
            string term = SearchTerm.Trim();
            return Places.All
                .Where(p => compare.IndexOf(p.Name, term, options) >= 0)
                .OrderBy(p => near == null ? 0 : near.GetDistanceTo(p.Point))
                .ThenBy(p => compare.IsPrefix(p.Name, term, options) ? 0 : 1)
                .ThenBy(p => p.Name, StringComparer.CurrentCulture)
                .Take(MaxResultCount > 0 ? MaxResultCount : int.MaxValue)
                .Select(p => Places.Location(p, p.Point, near))
                .ToList();
        }
    }

    /// <summary>Answers the given point, addressed as the nearest listed place.</summary>
    public sealed class ReverseGeocodeQuery : Query<IList<MapLocation>>
    {
        public GeoCoordinate GeoCoordinate { get; set; }

        /// <summary>
        /// The phone's reverse query asks the map service for addresses at the point. This one
        /// always answers a single location, named after the nearest listed place however far away
        /// it lies.
        /// </summary>
        internal override IList<MapLocation> Execute()
        {
            if (GeoCoordinate == null || GeoCoordinate.IsUnknown) throw new ArgumentException("GeoCoordinate is unknown.");
            return new List<MapLocation> { Places.Locate(GeoCoordinate) };
        }
    }

    internal static class Places
    {
        internal sealed class Place
        {
            public string Name, Country;
            public GeoCoordinate Point;
        }

        private static readonly Lazy<IReadOnlyList<Place>> all = new Lazy<IReadOnlyList<Place>>(Load);

        public static IReadOnlyList<Place> All => all.Value;

        /// <summary>"48.85, 2.35" (also "48.85 2.35" or "48.85;2.35") as a point, otherwise null.</summary>
        public static GeoCoordinate ParsePoint(string text)
        {
            var m = Regex.Match(text, @"^\s*([-+]?\d+(?:\.\d+)?)\s*[,; ]\s*([-+]?\d+(?:\.\d+)?)\s*$");
            if (!m.Success) return null;
            double lat = double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            double lon = double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
            return lat >= -90 && lat <= 90 && lon >= -180 && lon <= 180 ? new GeoCoordinate(lat, lon) : null;
        }

        public static Place Nearest(GeoCoordinate point) => All.OrderBy(p => p.Point.GetDistanceTo(point)).First();

        /// <summary>The point itself, addressed as its nearest place, with the distance in Description.</summary>
        public static MapLocation Locate(GeoCoordinate point) =>
            Location(Nearest(point), new GeoCoordinate(point.Latitude, point.Longitude), point);

        public static MapLocation Location(Place place, GeoCoordinate at, GeoCoordinate from)
        {
            string description = from == null ? ""
                : string.Format(CultureInfo.CurrentCulture, "{0:0.0} km from {1}", place.Point.GetDistanceTo(from) / 1000, place.Name);
            return new MapLocation
            {
                GeoCoordinate = at,
                Information = new LocationInformation
                {
                    Name = place.Name,
                    Description = description,
                    Address = new MapAddress { City = place.Name, Country = place.Country },
                },
            };
        }

        /// <summary>A place's name when the point lies within 5 km of it, else the coordinates.</summary>
        public static string Describe(GeoCoordinate point)
        {
            var place = Nearest(point);
            return place.Point.GetDistanceTo(point) <= 5000 ? place.Name : point.ToString();
        }

        private static IReadOnlyList<Place> Load()
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Places.txt")
                ?? throw new InvalidOperationException("The embedded resource Places.txt is missing."))
            using (var reader = new StreamReader(stream))
            {
                var places = new List<Place>();
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                    var f = line.Split(';');
                    if (f.Length != 4) throw new FormatException("Places.txt: bad line \"" + line + "\".");
                    places.Add(new Place
                    {
                        Name = f[0].Trim(),
                        Country = f[1].Trim(),
                        Point = new GeoCoordinate(double.Parse(f[2], CultureInfo.InvariantCulture),
                            double.Parse(f[3], CultureInfo.InvariantCulture)),
                    });
                }
                return places;
            }
        }
    }
}
