/*
 * Converts volumes between litres and UK and US gallons through a factor table; metric values pass
 * through unchanged, and GetUnitName is not supported.
 */
namespace CarTracking.Units
{
    using System;

    public class VolumeConverter : IUnitConverter<VolumeUnit>
    {
        public const double ImpGallon = 4.54609;
        public const double UsGallon = 3.785411784;

        public VolumeConverter()
        {
            // Rows and columns read as litres, UK gallons and US gallons, and entry [from][to] is
            // the multiplier, so VolumeUnit's integer values must follow this order; for example,
            // 10 L × 0.2200 ≈ 2.20 UK gal.
            ConvertTable = new double[3][]{
                new double[] {1, 0.21996924829908776, 0.26417205235814845},
                new double[] {ImpGallon, 1.0, 1.200949925504855},
                new double[] {UsGallon, 0.8326741846289888, 1.0}
            };
        }

        public double[][] ConvertTable { get; private set; }

        public double Convert(double value, VolumeUnit from, VolumeUnit to)
        {
            return value * ConvertTable[(int)from][(int)to];
        }

        public double ConvertFromMetric(double value, Unit to)
        {
            // Metric returns early without a table lookup.
            if (to == Unit.Metric) return value;
            return Convert(value, VolumeUnit.L, GetUnit(to));
        }

        public double ConvertToMetric(double value, Unit from)
        {
            if (from == Unit.Metric) return value;
            return Convert(value, GetUnit(from), VolumeUnit.L);
        }

        public VolumeUnit GetUnit(Unit unit)
        {
            if (unit == Unit.Metric) return VolumeUnit.L;
            return unit == Unit.ImperialUk ? VolumeUnit.ImpGal : VolumeUnit.UsGal;
        }

        public string GetUnitName(Unit unit)
        {
            // Always throws NotSupportedException, so callers that need a volume label must not
            // ask this class for one.
            throw new NotSupportedException();
        }
    }
}
