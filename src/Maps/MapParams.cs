/*
 * Constants that bound map heading, pitch and zoom and set their step sizes; the class is abstract
 * and holds only constants, so it is used by name rather than instantiated.
 */
namespace CarTracking.Maps
{
    using Microsoft.Phone.Maps.Controls;
    using System.Device.Location;

    public abstract class MapParams
    {
        public const double HeadingStep = 2;
        public const double MaxPitch = 75;
        public const double MaxZoomLevel = 20;
        public const double MinPitch = 0;
        public const double MinZoomLevel = 1;
        public const double PitchStep = 2.5;
        public const double ZoomStep = .15;
    }
}
