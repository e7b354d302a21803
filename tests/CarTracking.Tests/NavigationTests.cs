/*
 * Plans a route on the navigation pages, saves and edits it, gives it to a new trip, and checks
 * after a restart that the trip, the route and its distance were kept and that the route can then
 * be deleted.
 */
using System.Linq;
using CarTracking.Services;
using CarTracking.ViewModel.Navigation;
using CarTracking.ViewModel.Trip;
using Xunit;

namespace CarTracking.Tests
{
    public class NavigationTests : PhoneTests
    {
        [Fact]
        public void PlannedRouteIsFoundCalculatedSavedAndPickedForATrip()
        {
            Launch();
            // Atlantis is not found and its box is dismissed; From becomes Prague and To takes
            // Locations[1] of the Br search, SwitchCommand swaps them, and of the map points one
            // is removed, leaving three waypoints.
            Do("go /View/Navigation/NavigationView.xaml", "do NewCommand", "set From Atlantis", "do SearchFromCommand Atlantis", "answer ok",
                "set From Prague", "do SearchFromCommand Prague", "set To Br", "do SearchToCommand Br", "do LocationTapCommand Locations[1]",
                "do MapHoldCommand 49.5,15.5", "do MapHoldCommand 49.7,15.9", "do WaypointTapCommand Waypoints[2]", "do RemoveWaypointsCommand",
                "do SwitchCommand", "do CalculateRouteCommand");
            Assert.Contains("[Atlantis] The location was not found.", Output.ToString());
            var form = Vm<NewNavigationViewModel>();
            Assert.Equal("Brno - Prague", form.From + " - " + form.To);
            Assert.Equal(3, form.Waypoints.Count);
            Assert.Equal("Arrive at Prague", form.Directions.Last().InstructionText);
            // The edit starts from the phone's position 50.1, 14.5 and recalculates; its distance
            // is compared again after the restart.
            Do("do SaveCommand", "do EditCommand Navigation[0]", "gps 50.1 14.5", "do MeLocationCommand", "do CalculateRouteCommand");
            var distance = Vm<EditNavigationViewModel>().Distance;
            // Saving a new route with nothing filled in adds no entry, as the single route checked
            // next shows.
            Do("do SaveCommand", "do NewCommand", "do SaveCommand", "back");
            Assert.Equal("Prague - Prague", Assert.Single(Vm<NavigationViewModel>().Navigation).Title);
            Do("back");
            NewTrip();
            // A blank title makes SaveCommand unavailable, which the phone reports instead of
            // saving.
            Do("do EditCommand", "set Trip.Title  ", "do SaveCommand");
            Assert.Contains("SaveCommand is not available now", Output.ToString());
            Do("do NavigationTapCommand", "do NavigationTapCommand Navigation[0]", "do IconTapCommand", "do SelectIconCommand Icons[2]",
                "set Trip.Title Evening drive", "do SaveCommand");
            Assert.Equal("Prague - Prague", Vm<TripViewModel>().Trip.Navigation.Title);
            var directions = Vm<TripViewModel>().Directions.Count;
            Do("do EditCommand", "back");
            Assert.Equal(directions, Vm<TripViewModel>().Directions.Count);
            Restart();
            var trip = new DatabaseService().Trips.Single();
            // Icons[2], picked above, is stored as Home.
            Assert.Equal("Evening drive|Home", trip.Title + "|" + trip.Icon);
            Do("go /View/Navigation/NavigationView.xaml", "do EditCommand Navigation[0]");
            Assert.Equal(distance, Vm<EditNavigationViewModel>().Distance);
            Do("back", "do DeleteCommand Navigation[0]", "answer ok");
            // The route goes even though the stored trip had picked it.
            Assert.Empty(new DatabaseService().Navigation);
        }
    }
}
