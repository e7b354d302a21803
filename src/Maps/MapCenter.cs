/*
 * Carries one map view request: position, zoom, heading and animation kind, all passed to SetView
 * on the trip page.
 */
using Microsoft.Phone.Maps.Controls;
using System.Device.Location;

namespace CarTracking.Maps
{
    public struct MapCenter
    {
        public MapAnimationKind animation;
        public GeoCoordinate coordinate;
        public double course;
        public double zoom;
    }
}
