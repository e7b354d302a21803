/*
 * Holds one recorded trip as an observable LINQ to SQL entity. The properties marked [Column] are
 * stored in the Trip table. The route data (waypoints, pins, last waypoint, map route, navigation)
 * has no mapping and lives only in memory. Each stored property's setter goes through MVVM Light's
 * Set, which updates the field and raises PropertyChanged only when the value really changes. The
 * link to the car is kept as a stored foreign key column plus an entity reference.
 */
namespace CarTracking.Model
{
    using CarTracking.Common;
    using GalaSoft.MvvmLight;
    using System;
    using System.Collections.Generic;
    using System.Data.Linq.Mapping;
    using System.Linq.Expressions;

    
    /// <summary>
    /// Trip is a container that stores durable information about a trip.
    /// </summary>
    [Table]
    public class Trip : ObservableObject
    {        
        /// <summary>
        /// Inclusive bounds on a trip's fuel price. TripReader rejects an imported trip whose
        /// price, after conversion to metric, falls outside 1 to 100.
        /// </summary>
        public const double MinFuelPrice = 1;
        public const double MaxFuelPrice = 100;

        private double _avgSpeed;
        /// <summary>
        /// Lazy reference that LINQ to SQL fills through the FK_TripCar association on the Car
        /// property, using _carId as this side's key.
        /// </summary>
        private System.Data.Linq.EntityRef<Car> _car;
        /// <summary>
        /// Stored foreign key that has to equal the car's Id. The Car setter copies it from any
        /// non-null car.
        /// </summary>
        [Column]
        internal int _carId;
        private DateTime _created;
        private int _distance;
        private double _elapsedSeconds;
        private double _fuelPrice;
        private bool _favourite;
        private Icon _icon;
        private bool _isRunning;
        private double _maxSpeed;
        private string _title;
        private TripType _type;

        public Trip()
        {
        }
        
        /// <summary>
        /// Gets / Sets the average speed in meters per second.
        /// </summary>
        [Column]
        public double AvgSpeed
        {
            get
            {
                return _avgSpeed;
            }

            set
            {
                // Set compares, assigns and notifies in one step; the lambda supplies the property
                // name for the PropertyChanged event.
                Set(() => this.AvgSpeed, ref this._avgSpeed, value); 
            }
        }

        /// <summary>
        /// Setting a car also copies its Id into _carId. Setting null clears the reference but
        /// leaves _carId as it was. Unlike the other setters, PropertyChanged is raised on every
        /// set, even when the same car is assigned again.
        /// </summary>
        [Association(Name = "FK_TripCar", Storage = "_car", ThisKey = "_carId", OtherKey = "Id", IsForeignKey = true)]
        public Car Car
        {
            get
            {
                return _car.Entity;
            }

            set
            {
                _car.Entity = value;
                if (value != null)
                {
                    _carId = value.Id;
                }
                RaisePropertyChanged(() => this.Car);
            }
        }

        /// <summary>
        /// Gets / Sets the creation time in UTC.
        /// </summary>
        [Column]
        public DateTime Created
        {
            get
            {
                return _created;
            }

            set
            {
                Set(() => this.Created, ref this._created, value);
            }
        }

        /// <summary>
        /// Gets / Sets the total trip distance in meters.
        /// </summary>
        [Column]
        public int Distance
        {
            get
            {
                return _distance;
            }

            set
            {
                Set(() => this.Distance, ref this._distance, value);
            }
        }

        /// <summary>
        /// Elapsed running time in seconds.
        /// </summary>
        [Column]
        public double ElapsedSeconds
        {
            get
            {
                return _elapsedSeconds;
            }

            set
            {
                Set(() => this.ElapsedSeconds, ref this._elapsedSeconds, value);
            }
        }

        /// <summary>
        /// Gets the elapsed running time.
        /// </summary>
        public TimeSpan ElapsedTime
        {
            // Derived from ElapsedSeconds and not stored; for example, 5400 seconds gives 1:30:00.
            // No change notification is raised for it when ElapsedSeconds changes.
            get
            {
                return TimeSpan.FromSeconds(this.ElapsedSeconds);
            }
        }

        [Column]
        public bool Favourite
        {
            get
            {
                return _favourite;
            }

            set
            {
                Set(() => this.Favourite, ref this._favourite, value); 
            }
        }

        /// <summary>
        /// Gets / Sets the fuel price per liter.
        /// </summary>
        [Column]
        public double FuelPrice
        {
            get
            {
                return _fuelPrice;
            }

            set
            {
                Set(() => this.FuelPrice, ref this._fuelPrice, value); 
            }
        }

        [Column]
        public Icon Icon
        {
            get
            {
                return _icon;
            }

            set
            {
                Set(() => this.Icon, ref this._icon, value);
            }
        }

        /// <summary>
        /// Identity key that the database generates; LINQ to SQL reads it back when the row is
        /// inserted.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL IDENTITY")]
        public int Id { get; set; }
        
        [Column]
        public bool IsRunning
        {
            get
            {
                return this._isRunning;
            }

            set
            {
                Set(() => this.IsRunning, ref this._isRunning, value);
            }
        }

        /// <summary>
        /// Gets / Sets the last waypoint received.
        /// </summary>
        public Waypoint LastWaypoint { get; set; }

        /// <summary>
        /// Gets/ Sets the Map Route.
        /// </summary>
        public Microsoft.Phone.Maps.Controls.MapRoute MapRoute { get; set; }

        [Column]
        public double MaxSpeed
        {
            get
            {
                return _maxSpeed;
            }

            set
            {
                Set(() => this.MaxSpeed, ref this._maxSpeed, value);
            }
        }

        /// <summary>
        /// Gets / Sets the Navigation.
        /// </summary>
        public Navigation Navigation { get; set; }

        /// <summary>
        /// Gets/Sets the list of user pins.
        /// </summary>
        public IList<Waypoint> Pins { get; set; }

        /// <summary>
        /// TripReader rejects an imported trip whose title is empty or whitespace.
        /// </summary>
        [Column]
        public string Title
        {
            get
            {
                return _title;
            }

            set
            {
                Set(() => this.Title, ref this._title, value);
            }
        }

        [Column]
        public TripType Type
        {
            get
            {
                return _type;
            }

            set
            {
                Set(() => this.Type, ref this._type, value);
            }
        }

        /// <summary>
        /// Gets / Sets the recorded path as a list of waypoints.
        /// </summary>
        public IList<Waypoint> Waypoints { get; set; }
    }
}
