/*
 * Speed units used for conversion; Mps is the zero default.
 */
namespace CarTracking.Units
{
    public enum SpeedUnit
    {
        Mps,
        Kph,
        Mph
    }
}
