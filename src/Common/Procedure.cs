/*
 * Tells whether an operation loads or saves; Load is the zero value.
 */
namespace CarTracking.Common
{
    public enum Procedure
    {
        Load,
        Save
    }
}
