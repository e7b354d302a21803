/*
 * Marks which end of a route a search fills: From or To.
 */
namespace CarTracking.Maps
{
    public enum Search
    {
        From,

        To
    }
}
