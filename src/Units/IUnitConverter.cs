/*
 * Generic contract for converting a quantity between units of type T, either directly or through
 * metric, using a conversion table.
 */
namespace CarTracking.Units
{
    interface IUnitConverter<T>
    {
        double[][] ConvertTable { get; }
        double Convert(double value, T from, T to);
        double ConvertFromMetric(double value, Unit to);
        double ConvertToMetric(double value, Unit from);
        T GetUnit(Unit unit);
        string GetUnitName(Unit unit);
    }
}
