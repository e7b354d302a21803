/*
 * Defines a car with its name and fuel consumption, kept in its own table and observable for
 * binding. Trips refer to it through its Id, and Equals compares cars by name alone.
 */
using System;
using System.Data.Linq.Mapping;
using GalaSoft.MvvmLight;

namespace CarTracking.Model
{
    [Table]
    public class Car : ObservableObject, IEquatable<Car>
    {
        public Car()
        {

        }

        public Car(string name, double consumption)
        {
            Name = name;
            Consumption = consumption;
        }

        private double _consumption;

        [Column]
        public double Consumption
        {
            get
            {
                return _consumption;
            }
            set
            {
                Set(() => Consumption, ref _consumption, value);
            }
        }

        private int _id;

        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL IDENTITY")]
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                Set(() => Id, ref _id, value);
            }
        }

        private string _name;

        [Column]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                Set(() => Name, ref _name, value);
            }
        }

        /// <summary>
        /// Compares names in the current culture ignoring case; a null other gives false.
        /// </summary>
        public bool Equals(Car other)
        {
            if (other == null)
                return false;

            return Name.Equals(other.Name, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
