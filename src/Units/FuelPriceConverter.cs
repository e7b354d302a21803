/*
 * Converts fuel prices between metric and UK or US units by reusing VolumeConverter's factor for
 * one unit, and builds a label of the form currency symbol over litre or gallon.
 */
namespace CarTracking.Units
{
    using System;
    using System.Globalization;
    using CarTracking.Resources;

    public class FuelPriceConverter : IUnitConverter<VolumeUnit>
    {
        private VolumeConverter volume;
        public FuelPriceConverter()
        {
            volume = new VolumeConverter();
        }

        public double[][] ConvertTable
        {
            // There is no table of its own; reading ConvertTable throws NotSupportedException, so
            // callers must go through Convert.
            get { throw new NotSupportedException(); }
        }

        public double Convert(double value, VolumeUnit from, VolumeUnit to)
        {
            // A price per unit goes the other way to the volume: dividing by the number of 'to'
            // units in one 'from' unit.
            return value / volume.Convert(1, from, to);
        }

        public double ConvertFromMetric(double value, Unit to)
        {
            // Metric short-circuits and returns the price untouched.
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
            string volumeUnit = unit == Unit.Metric ? AppResources.Litre : AppResources.Gallon;
            // The currency symbol comes from RegionInfo.CurrentRegion, the phone's region setting,
            // not from any trip data.
            return string.Format("{0} / {1}", RegionInfo.CurrentRegion.CurrencySymbol, volumeUnit);
        }
    }
}
