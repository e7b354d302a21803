/*
 * Records one GPS fix of a trip as a GeoCoordinate that is also a table row, together with its
 * time, distance and elapsed seconds. The location values are redeclared as columns, and foreign
 * keys tie the row to its Trip and, optionally, to a Pin. Change notification is written by hand
 * and is raised only for Pin and Visibility.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System;
using System.Device.Location;
using System.Windows;
using CarTracking.Model;
using System.Xml.Serialization;
using System.ComponentModel;

namespace CarTracking.Model
{
    [Table]
    public class Waypoint : GeoCoordinate, INotifyPropertyChanged
    {
        public Waypoint()
            : base()
        { }

        public Waypoint(double latitude, double longitude)
            : base(latitude, longitude)
        { }

        /// <summary>
        /// Both accuracy arguments are passed as 0.0. The course reaches the base object but has no
        /// column, so neither course nor accuracy is saved.
        /// </summary>
        public Waypoint(double latitude, double longitude, double altitude, double speed, double course)
            : base(latitude, longitude, altitude, 0.0, 0.0, speed, course)
        { }

        [Column]
        public DateTime AbsoluteTime { get; set; }

        /// <summary>
        /// Altitude, Latitude, Longitude and Speed hide the base properties so they can carry
        /// Column attributes while their values are still stored in GeoCoordinate.
        /// </summary>
        [Column]
        public double Altitude
        {
            get
            {
                return base.Altitude;
            }
            set
            {
                base.Altitude = value;
            }
        }

        /// <summary>
        /// The setter is private because the database assigns the Id when the row is inserted.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL IDENTITY")]
        public int Id { get; private set; }

        [Column]
        public int Distance { get; set; }

        [Column]
        public double ElapsedSeconds { get; set; }

        [Column]
        public double Latitude
        {
            get
            {
                return base.Latitude;
            }
            set
            {
                base.Latitude = value;
            }
        }

        [Column]
        public double Longitude
        {
            get
            {
                return base.Longitude;
            }
            set
            {
                base.Longitude = value;
            }
        }

        [Association(Name = "FK_WaypointPin", Storage = "pin", ThisKey = "pinId", OtherKey = "Id", IsForeignKey = true)]
        public Pin Pin
        {
            get
            {
                return this.pin.Entity;
            }
            set
            {
                // pinId is copied from the pin's Id at the moment of assignment; null clears the
                // reference but keeps the old pinId.
                this.pin.Entity = value;
                if (value != null)
                    this.pinId = value.Id;

                // Raised on every assignment, even when the same pin is set again.
                OnPropertyChanged("Pin");
            }
        }

        private EntityRef<Pin> pin;

        [Column]
        internal int pinId;

        [Column]
        public double Speed
        {
            get
            {
                return base.Speed;
            }
            set
            {
                base.Speed = value;
            }
        }

        [Association(Name = "FK_WaypointTrip", Storage = "trip", ThisKey = "tripId", OtherKey = "Id", IsForeignKey = true)]
        public Trip Trip
        {
            get
            {
                return this.trip.Entity;
            }
            set
            {
                // Follows the same rule as Pin, but no change event is raised here.
                this.trip.Entity = value;
                if (value != null)
                    this.tripId = value.Id;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Not a column: this display state exists only in memory.
        /// </summary>
        private Visibility _visibility;
        public Visibility Visibility
        {
            get
            {
                return _visibility;
            }
            set
            {
                // Returns early on an unchanged value, so no event is raised.
                if (value == _visibility)
                    return;

                _visibility = value;
                OnPropertyChanged("Visibility");
            }
        }        

        private EntityRef<Trip> trip;

        [Column]
        internal int tripId;
    }
}
