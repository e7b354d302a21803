/*
 * Map services that links can point to; Google is the zero default.
 */
namespace CarTracking.Maps
{
    public enum MapLink
    {
        Google,
        Nokia
    }
}
