// Stand-in for the phone's Microsoft.Phone.Maps.Services routing (RouteQuery, Route, RouteLeg,
// RouteManeuver and their enums). There is no road network: a route runs in straight lines
// between consecutive waypoints, timed at the travel mode's speed.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Device.Location;
using System.Linq;

namespace Microsoft.Phone.Maps.Services
{
    public enum TravelMode { Driving, Walking }

    public enum RouteOptimization { MinimizeTime, MinimizeDistance }

    public enum RouteManeuverInstructionKind { None, Start, Stopover, StopoverResume, End, GoStraight }

    public sealed class RouteManeuver
    {
        internal RouteManeuver() { }

        public string InstructionText { get; internal set; }

        public RouteManeuverInstructionKind InstructionKind { get; internal set; }

        /// <summary>Metres from this maneuver to the next.</summary>
        public int LengthInMeters { get; internal set; }

        public GeoCoordinate StartGeoCoordinate { get; internal set; }

        public override string ToString() => InstructionText;
    }

    public sealed class RouteLeg
    {
        internal RouteLeg() { }

        public int LengthInMeters { get; internal set; }

        public TimeSpan EstimatedDuration { get; internal set; }

        public ReadOnlyCollection<GeoCoordinate> Geometry { get; internal set; }

        public ReadOnlyCollection<RouteManeuver> Maneuvers { get; internal set; }
    }

    public sealed class Route
    {
        internal Route() { }

        public int LengthInMeters { get; internal set; }

        public TimeSpan EstimatedDuration { get; internal set; }

        /// <summary>The waypoints, in order.</summary>
        public ReadOnlyCollection<GeoCoordinate> Geometry { get; internal set; }

        public ReadOnlyCollection<RouteLeg> Legs { get; internal set; }
    }

    public sealed class RouteQuery : Query<Route>
    {
        public RouteQuery()
        {
            TravelMode = TravelMode.Driving;
            RouteOptimization = RouteOptimization.MinimizeTime;
        }

        public IEnumerable<GeoCoordinate> Waypoints { get; set; }

        public TravelMode TravelMode { get; set; }

        /// <summary>
        /// Execute never reads this, so both settings give the same route here, unlike the phone's
        /// service, where it decides which road route is chosen.
        /// </summary>
        public RouteOptimization RouteOptimization { get; set; }

        internal override Route Execute()
        {
            var points = (Waypoints ?? Enumerable.Empty<GeoCoordinate>())
                .Select(p => p == null || p.IsUnknown
                    ? throw new ArgumentException("A route waypoint has no latitude or longitude.")
                    : new GeoCoordinate(p.Latitude, p.Longitude))
                .ToList();
            if (points.Count < 2) throw new ArgumentException("A route needs at least two waypoints.");

            // The speeds are fixed here, 50 km/h when driving and 5 km/h when walking, unlike the
            // phone's service, which times a route from its roads; a 1000 m leg therefore takes 72
            // s driving or 720 s walking.
            double metresPerSecond = (TravelMode == TravelMode.Walking ? 5 : 50) / 3.6;
            var legs = new List<RouteLeg>();
            for (int i = 0; i < points.Count - 1; i++)
            {
                GeoCoordinate from = points[i], to = points[i + 1];
                int length = (int)Math.Round(from.GetDistanceTo(to));
                string head = string.Format("{0} {1} to {2}", i == 0 ? "head" : "Head",
                    Compass(from.GetBearingTo(to)), Places.Describe(to));
                var maneuvers = new List<RouteManeuver>
                {
                    new RouteManeuver
                    {
                        InstructionText = i == 0 ? "Start at " + Places.Describe(from) + " and " + head : head,
                        InstructionKind = i == 0 ? RouteManeuverInstructionKind.Start : RouteManeuverInstructionKind.GoStraight,
                        LengthInMeters = length,
                        StartGeoCoordinate = from,
                    },
                    new RouteManeuver
                    {
                        InstructionText = (i == points.Count - 2 ? "Arrive at " : "Arrive at stopover ") + Places.Describe(to),
                        InstructionKind = i == points.Count - 2 ? RouteManeuverInstructionKind.End : RouteManeuverInstructionKind.Stopover,
                        StartGeoCoordinate = to,
                    },
                };
                legs.Add(new RouteLeg
                {
                    LengthInMeters = length,
                    EstimatedDuration = TimeSpan.FromSeconds(Math.Round(length / metresPerSecond)),
                    Geometry = new[] { from, to }.ToList().AsReadOnly(),
                    Maneuvers = maneuvers.AsReadOnly(),
                });
            }
            return new Route
            {
                LengthInMeters = legs.Sum(l => l.LengthInMeters),
                EstimatedDuration = TimeSpan.FromTicks(legs.Sum(l => l.EstimatedDuration.Ticks)),
                Geometry = points.AsReadOnly(),
                Legs = legs.AsReadOnly(),
            };
        }

        private static string Compass(double bearing)
        {
            string[] names = { "north", "north-east", "east", "south-east", "south", "south-west", "west", "north-west" };
            return names[(int)Math.Round(bearing / 45) % 8];
        }
    }
}
