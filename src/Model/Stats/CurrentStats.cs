/*
 * Observable holder for the live car consumption, distance, elapsed time and fuel price. Each
 * setter goes through MVVM Light's Set, which stores the value and raises PropertyChanged only
 * when the new value differs from the current one.
 */
using System.IO.IsolatedStorage;
using GalaSoft.MvvmLight;

namespace CarTracking.Model.Stats
{
    public class CurrentStats : ObservableObject
    {
        private double _carConsumption;

        /// <summary>
        /// These are plain doubles with no range checks, so negative or NaN values are stored as
        /// given.
        /// </summary>
        public double CarConsumption
        {
            get
            {
                return _carConsumption;
            }
            set
            {
                Set(() => CarConsumption, ref _carConsumption, value);
            }
        }

        private double _distance;

        public double Distance
        {
            get
            {
                return _distance;
            }
            set
            {
                Set(() => Distance, ref _distance, value);
            }
        }

        private double _elapsedTime;

        public double ElapsedTime
        {
            get
            {
                return _elapsedTime;
            }
            set
            {
                Set(() => ElapsedTime, ref _elapsedTime, value);
            }
        }

        private double _fuelPrice;

        public double FuelPrice
        {
            get
            {
                return _fuelPrice;
            }
            set
            {
                Set(() => FuelPrice, ref _fuelPrice, value);
            }
        }
    }
}
