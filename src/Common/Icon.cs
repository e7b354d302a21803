/*
 * Icon choices. Default comes first, so it is the zero value that an uninitialised field holds.
 */
namespace CarTracking.Common
{
    public enum Icon
    {
        Default,
        Sun,
        Home,
        Camera,
        People,
        Coffee,
        Shopping,
        Key,
        Music,
        Email,
        Spanner,
        Repair,
        VideoCamera,
        Heart,
        Van,
        Airplane,
        Church,
        Ski,
        Balance,
        Pin,
        Fuel,
        Parasol,
        Baseball,
        Chess
    }
}
