/*
 * Classifies a trip as private or business; Private is the zero default.
 */
using CarTracking.Resources;

namespace CarTracking.Common
{
    public enum TripType
    {
        Private,
        Business
    }
}
