// Stand-in for the phone's Microsoft.Phone.Maps.Controls helper types (MapRoute, RouteViewKind,
// MapColorMode, MapAnimationKind); the Map control itself lives elsewhere. They only hold values.
using System;
using System.Windows.Media;
using Microsoft.Phone.Maps.Services;

namespace Microsoft.Phone.Maps.Controls
{
    public enum MapColorMode { Light, Dark }

    public enum MapAnimationKind { Default, None, Linear, Parabolic }

    /// <summary>Default: the map's own route style; UserDefined: drawn with the MapRoute's Color.</summary>
    public enum RouteViewKind { Default, UserDefined }

    /// <summary>A route as the map draws it.</summary>
    public class MapRoute
    {
        public MapRoute(Route route)
        {
            Route = route ?? throw new ArgumentNullException(nameof(route));
        }

        public Route Route { get; }

        public Color Color { get; set; } = Color.FromArgb(255, 0, 120, 215);

        public RouteViewKind RouteViewKind { get; set; }
    }
}
