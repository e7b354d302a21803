/*
 * Length units used for conversion; M is the zero default.
 */
namespace CarTracking.Units
{
    public enum LengthUnit
    {
        M,
        Km,
        Mi
    }
}
