/*
 * Estimates the fuel used over a distance from a consumption figure given in litres per 100 km,
 * with LengthConverter and VolumeConverter supplying the unit factors. Metric works in kilometres
 * and litres. Any other unit first turns the figure into miles per gallon and then works in miles
 * and gallons.
 */
namespace CarTracking.Units
{
    using CarTracking.Resources;

    public class CarConsumption
    {
        private LengthConverter length;
        private VolumeConverter volume;

        public CarConsumption()
        {
            length = new LengthConverter();
            volume = new VolumeConverter();
        }

        /// <summary>
        /// Distance is in metres. For example, 8 L/100 km over 50,000 m gives 0.08 × 50 = 4 litres
        /// in metric, while in ImperialUk the same inputs give about 31.07 mi ÷ 35.3 mpg ≈ 0.88
        /// gallons.
        /// </summary>
        public double Calculate(double distance, double carConsumption, Unit unit)
        {
            double carCons;
            LengthUnit lengthUnit;
            if (unit == Unit.Metric)
            {
                carCons = carConsumption / 100;
                lengthUnit = LengthUnit.Km;
            }
            else
            {
                carCons = 1 / ConvertFromMetric(carConsumption, unit);
                lengthUnit = LengthUnit.Mi;
            }
            double lenDist = length.Convert(distance, LengthUnit.M, lengthUnit);
            return carCons * lenDist;
        }

        public double ConvertFromMetric(double value, Unit to)
        {
            if (to == Unit.Metric) return value;
            // 100/value gives km per litre, the length factor turns that into miles per litre, and
            // dividing by gallons per litre yields miles per gallon: 8 L/100 km → 12.5 → 7.77 →
            // about 35.3 UK mpg. A value of 0 gives infinity.
            return 100 / value * length.Convert(1, LengthUnit.Km, LengthUnit.Mi) / volume.Convert(1, VolumeUnit.L, GetUnit(to));
        }

        public VolumeUnit GetUnit(Unit unit)
        {
            if (unit == Unit.Metric) return VolumeUnit.L;
            return unit == Unit.ImperialUk ? VolumeUnit.ImpGal : VolumeUnit.UsGal;
        }

        public static string GetUnitName(Unit unit)
        {
            return unit == Unit.Metric ? AppResources.Lpk : AppResources.Mpg;
        }
    }
}
