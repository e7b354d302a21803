/*
 * Volume units used for conversion; L is the zero default.
 */
namespace CarTracking.Units
{
    public enum VolumeUnit
    {
        L,
        ImpGal,
        UsGal
    }
}
