/*
 * Converts speeds through a factor table whose rows and columns read as metres per second, km/h
 * and mph. Metric-side values are in m/s and are displayed in km/h or mph.
 */
namespace CarTracking.Units
{
    using System;
    using CarTracking.Resources;

    public class SpeedConverter : IUnitConverter<SpeedUnit>
    {
        public SpeedConverter()
        {
            // Entry [from][to] is the multiplier, so SpeedUnit's integer values must follow this
            // order; for example, 10 m/s × 3.6 = 36 km/h, or × 2.2369 ≈ 22.37 mph.
            ConvertTable = new double[3][]{
                new double[] {1, 3.6, 2.236936292054402},
                new double[] {1 / 3.6, 1, 0.621371192237334},
                new double[] {0.44704, 1.609344, 1}
            };
        }

        public double[][] ConvertTable { get; private set; }

        public double Convert(double value, SpeedUnit from, SpeedUnit to)
        {
            return value * ConvertTable[(int)from][(int)to];
        }

        public double ConvertFromMetric(double value, Unit to)
        {
            return Convert(value, SpeedUnit.Mps, GetUnit(to));
        }

        public double ConvertToMetric(double value, Unit from)
        {
            // Reads a displayed km/h or mph value back into m/s.
            return Convert(value, GetUnit(from), SpeedUnit.Mps);
        }

        public SpeedUnit GetUnit(Unit unit)
        {
            return unit == Unit.Metric ? SpeedUnit.Kph : SpeedUnit.Mph;
        }

        public string GetUnitName(Unit unit)
        {
            return unit == Unit.Metric ? AppResources.Kph : AppResources.Mph;
        }
    }
}
