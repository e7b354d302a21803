/*
 * Works on the store through DatabaseService alone, without launching the app. Each test writes in
 * one block and reads in a second block through a fresh DatabaseService, so answers come from
 * stored rows rather than from objects the writing instance still holds.
 */
using System;
using System.Linq;
using CarTracking.Model;
using CarTracking.Services;
using Xunit;

namespace CarTracking.Tests
{
    public class DatabaseTests : PhoneTests
    {
        [Fact]
        public void TripWithCarAndWaypointsSurvivesNewContext()
        {
            {
                var db = new DatabaseService();
                var trip = new Trip { Title = "Commute", Car = new Car("Golf", 6.5), Created = DateTime.Now };
                db.Trips.InsertOnSubmit(trip);
                db.SubmitChanges();
                // The waypoints go in by a second SubmitChanges, after the trip they refer to is
                // stored; the first gets the service's start pin and the second its finish pin.
                db.Waypoints.InsertAllOnSubmit(new[] { new Waypoint(50, 14) { Trip = trip, Pin = db.StartPin }, new Waypoint(50.1, 14.1) { Trip = trip, Pin = db.FinishPin } });
                db.SubmitChanges();
            }
            {
                var db = new DatabaseService();
                var trip = db.Trips.Single();
                Assert.Equal("Golf", trip.Car.Name);
                var waypoints = db.GetWaypointsAsync(trip.Id).Result;
                Assert.Equal(new[] { 50.0, 50.1 }, waypoints.Select(w => w.Latitude));
                // Every waypoint loaded for the trip points to the very Trip instance this context
                // already returned, not to a copy.
                Assert.All(waypoints, w => Assert.Same(trip, w.Trip));
                Assert.Equal(db.FinishPin.Id, waypoints[1].Pin.Id);
            }
        }

        [Fact]
        public void CarAndPinInUseAnswerFromStoredRows()
        {
            int used, free, pin;
            {
                var db = new DatabaseService();
                var car = new Car("Golf", 6.5);
                var other = new Car("Polo", 5);
                db.Cars.InsertAllOnSubmit(new[] { car, other });
                var trip = new Trip { Title = "Commute", Car = car, Created = DateTime.Now };
                db.Trips.InsertOnSubmit(trip);
                db.SubmitChanges();
                db.Waypoints.InsertOnSubmit(new Waypoint(50, 14) { Trip = trip, Pin = db.StartPin });
                db.SubmitChanges();
                // used is a car with a trip, free a car without one, and pin the start pin a
                // waypoint refers to; the finish pin stays unreferenced.
                used = car.Id; free = other.Id; pin = db.StartPin.Id;
            }
            {
                var db = new DatabaseService();
                Assert.True(db.IsCarUsed(used));
                Assert.False(db.IsCarUsed(free));
                Assert.True(db.IsPinUsed(pin));
                Assert.False(db.IsPinUsed(db.FinishPin.Id));
            }
        }

        [Fact]
        public void PinTitleUsedTwiceIsRefused()
        {
            {
                var db = new DatabaseService();
                db.Pins.InsertOnSubmit(new Pin("Fuel"));
                db.SubmitChanges();
                db.Pins.InsertOnSubmit(new Pin("Fuel"));
                // The repeated title fails on submit, and the fresh service below still finds a
                // single Fuel, so nothing of the failed submit was kept.
                Assert.ThrowsAny<Exception>(() => db.SubmitChanges());
            }
            var check = new DatabaseService();
            Assert.Single(check.Pins.Where(p => p.Title == "Fuel"));
        }
    }
}
