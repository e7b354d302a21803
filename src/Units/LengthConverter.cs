/*
 * Converts lengths through a square factor table indexed by LengthUnit values, whose rows and
 * columns read as metres, kilometres and miles. Metric conversions start or end in metres and
 * display kilometres; non-metric ones display miles.
 */
namespace CarTracking.Units
{
    using System;
    using CarTracking.Resources;

    public class LengthConverter : IUnitConverter<LengthUnit>
    {
        public const double Feet = 0.3048;
        public const double Mile = 1609.344;

        public LengthConverter()
        {
            // Entry [from][to] is the multiplier from unit 'from' into unit 'to', so LengthUnit's
            // integer values must match this row order; for example, 5,000 m × (1/1609.344) ≈
            // 3.107 mi.
            ConvertTable = new double[3][]{
                new double[] {1, 0.001, 1 / Mile},
                new double[] {1000, 1, 1 / 1.609344},
                new double[] {Mile, 1.609344, 1}
            };
        }

        public double[][] ConvertTable { get; private set; }

        public double Convert(double value, LengthUnit from, LengthUnit to)
        {
            return value * ConvertTable[(int)from][(int)to];
        }

        public double ConvertFromMetric(double value, Unit to)
        {
            return Convert(value, LengthUnit.M, GetUnit(to));
        }

        public double ConvertToMetric(double value, Unit from)
        {
            // Takes a value in the displayed unit, km or miles, and returns metres, so 2 mi
            // becomes 3,218.688 m.
            return Convert(value, GetUnit(from), LengthUnit.M);
        }

        public LengthUnit GetUnit(Unit unit)
        {
            return unit == Unit.Metric ? LengthUnit.Km : LengthUnit.Mi;
        }

        public string GetUnitName(Unit unit)
        {
            return unit == Unit.Metric ? AppResources.Kilometer : AppResources.Mile;
        }
    }
}
