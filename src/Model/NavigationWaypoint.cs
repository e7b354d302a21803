/*
 * Stores one planned route point as a GeoCoordinate that is also a table row, tied to its
 * Navigation by the navigationId foreign key.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Device.Location;
using System.Windows;
using System.Xml.Serialization;

namespace CarTracking.Model
{
    [Table]
    public class NavigationWaypoint : GeoCoordinate
    {
        public NavigationWaypoint()
            : base()
        { }

        public NavigationWaypoint(double latitude, double longitude)
            : base(latitude, longitude)
        { }

        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL IDENTITY")]
        public int Id { get; set; }

        /// <summary>
        /// Redeclared over the base property so LINQ to SQL can map it as a column; reads and
        /// writes go to GeoCoordinate, which throws for latitudes outside -90 to 90.
        /// </summary>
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

        private EntityRef<Navigation> navigation;

        [Column]
        internal int navigationId;

        [Association(Name = "FK_WaypointNavigation", Storage = "navigation", ThisKey = "navigationId", OtherKey = "Id", IsForeignKey = true)]
        public Navigation Navigation
        {
            get 
            { 
                return this.navigation.Entity; 
            }
            set 
            { 
                // navigationId is copied from the Navigation's Id at the moment of assignment;
                // assigning null clears the reference but leaves navigationId unchanged.
                this.navigation.Entity = value;
                if (value != null)
                    this.navigationId = value.Id;
            }
        }

        /// <summary>
        /// Not a column, so it is not stored with the row.
        /// </summary>
        public string Pin { get; set; }
    }
}
