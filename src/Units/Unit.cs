/*
 * Unit systems the user can choose; Metric is the zero default.
 */
namespace CarTracking.Units
{
    public enum Unit
    {
        Metric,
        ImperialUk,
        ImperialUs
    }
}
