/*
 * Maps a planned route to a LINQ to SQL table with a title, an optimization choice, a creation
 * time and the NavigationWaypoint rows that point back to it by navigationId. The observable
 * setters notify the UI, and changing Optimization also refreshes the text derived from it. The
 * waypoint set is created with callbacks that keep each waypoint's back-reference to this object
 * in step.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Diagnostics.CodeAnalysis;
using CarTracking.Resources;
using GalaSoft.MvvmLight;
using Microsoft.Phone.Maps.Services;

namespace CarTracking.Model
{
    [Table]
    public class Navigation : ObservableObject
    {
        private RouteOptimization _optimization;

        private string _title;

        public Navigation()
        {
            // Adding a waypoint to the set calls AttachToWaypoint and removing one calls
            // DetachFromWaypoint, which set or clear that waypoint's Navigation.
            _waypoints = new EntitySet<NavigationWaypoint>(AttachToWaypoint, DetachFromWaypoint);

            // Stored in UTC; Date converts it to local time only for display.
            Created = DateTime.UtcNow;
        }

        [Column]
        public DateTime Created { get; set; }

        public string Date
        {
            get
            {
                return Created.ToLocalTime().ToShortDateString();
            }
        }

        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL IDENTITY")]
        public int Id { get; set; }

        /// <summary>
        /// Has no Column attribute, so the route is kept in memory only and is not saved.
        /// </summary>
        public Route Route { get; set; }

        [Column]
        public RouteOptimization Optimization
        {
            get
            {
                return _optimization;
            }
            set
            {
                // Set returns true only when the value actually changed, so OptimizationText is
                // re-raised only then.
                if (Set(() => Optimization, ref _optimization, value))
                {
                    RaisePropertyChanged(() => OptimizationText);
                }
            }
        }

        public string OptimizationText
        {
            get
            {
                // Any value other than MinimizeDistance shows the minimize-time text.
                if (Optimization == RouteOptimization.MinimizeDistance)
                {
                    return AppResources.MinimizeDistance;
                }

                return AppResources.MinimizeTime;
            }
        }

        [Column]
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                Set(() => Title, ref _title, value);
            }
        }

        private EntitySet<NavigationWaypoint> _waypoints;

        [Association(Storage = "_waypoints", ThisKey = "Id", OtherKey = "navigationId")]
        public EntitySet<NavigationWaypoint> Waypoints
        {
            get
            {
                return _waypoints;
            }
            set
            {
                // Assign replaces the contents of the existing set rather than swapping the
                // instance, so the callbacks given in the constructor stay attached.
                this._waypoints.Assign(value);
            }
        }

        private void AttachToWaypoint(NavigationWaypoint waypoint)
        {
            waypoint.Navigation = this;
        }

        private void DetachFromWaypoint(NavigationWaypoint waypoint)
        {
            waypoint.Navigation = null;
        }
    }
}
