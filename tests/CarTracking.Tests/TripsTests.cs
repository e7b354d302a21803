/*
 * End-to-end tests that drive the trip screens through the PhoneTests base class. Each test
 * launches the app and creates a trip, sometimes records it, then sends scripted steps to Do and
 * checks view models, the captured Output text, the current page or a fresh DatabaseService. Do
 * takes steps such as "do <command> <target path>", "answer ok" or "answer cancel", and "back".
 * Calling Restart between steps shows whether state was stored, not just held in memory.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using CarTracking.Services;
using CarTracking.ViewModel;
using CarTracking.ViewModel.Trip;
using Xunit;

namespace CarTracking.Tests
{
    public class TripsTests : PhoneTests
    {
        [Fact]
        public void NewTripWithNewCarIsSavedAndListed()
        {
            Launch();
            NewTrip();
            Assert.Equal("/View/Trip/TripView.xaml", Phone.Page);
            Do("back");
            // The nested Single calls require exactly one group holding exactly one trip.
            var trip = Assert.Single(Vm<MainViewModel>().Groups.Single());
            Assert.Equal("Golf", trip.Car.Name);
            Restart();
            // A new DatabaseService after Restart reads what was saved, so the title must have
            // been stored.
            Assert.Equal("Morning drive", new DatabaseService().Trips.Single().Title);
        }

        [Fact]
        public void RecordedTripKeepsItsWaypointsAfterRestart()
        {
            Launch();
            NewTrip();
            RecordTrip();
            Do("back");
            Assert.Contains("tile: Car Trip Logger | Morning drive | Golf", Output.ToString());
            Restart();
            var trip = Assert.Single(Vm<MainViewModel>().Groups.Single());
            // The distance is checked within a range rather than as an exact value.
            Assert.InRange(trip.Distance, 2420, 2440);
            Assert.False(trip.IsRunning);
            // A recorded trip must have stored at least two waypoints.
            Assert.True(new DatabaseService().GetWaypointsAsync(trip.Id).Result.Count >= 2);
        }

        [Fact]
        public void FavouritesFollowAndDeleteAsksFirst()
        {
            Launch();
            NewTrip();
            Do("do AddFavouriteCommand Trip", "back");
            var main = Vm<MainViewModel>();
            Assert.Single(main.FavouriteTrips);
            Do("do TripTapCommand FavouriteTrips[0]", "do RemoveFavouriteCommand Trip", "back");
            Assert.Empty(main.FavouriteTrips);
            // Cancelling the prompt keeps the trip, and confirming it removes both the group and
            // the stored trip.
            Do("do DeleteCommand Groups[0][0]", "answer cancel");
            Assert.Single(main.Groups);
            Do("do DeleteCommand Groups[0][0]", "answer ok");
            Assert.Empty(main.Groups);
            Assert.Empty(new DatabaseService().Trips);
        }

        [Fact]
        public void TripPageDrawsAndMovesTheMap()
        {
            Launch();
            NewTrip();
            RecordTrip();
            var page = Vm<TripViewModel>();
            Do("do ZoomInCommand", "do PitchDownCommand", "do HeadingLeftCommand", "do MapFullScreenCommand", "do DrawRoutesCommand", "do CalculateRoutesCommand");
            // The third argument sets how many decimal places are compared.
            Assert.Equal(15.15, page.ZoomLevel, 3);
            Assert.True(page.Pitch > 0 && page.IsFullscreen);
            Assert.Equal(34.72, page.Heading, 2);
            Assert.Contains("map: Add route of 2434 m", Output.ToString());
            Assert.InRange(page.Trip.Distance, 2430, 2440);
            // Leaving the page while the route is calculated cancels it and leaves the commands on.
            UiLoop.Current.Post(_ => { page.CalculateRoutesCommand.Execute(null); App.RootFrame.Navigate(new Uri("/View/Trip/EditTripView.xaml", UriKind.Relative)); }, null);
            Do("back");
            Assert.True(page.CommandsCanExecute);
        }

        [Fact]
        public void WaypointPageSetsPinSendsAndDeletes()
        {
            Launch();
            NewTrip();
            RecordTrip();
            var page = Vm<TripViewModel>();
            Do("do WaypointHoldCommand Waypoints[1]", "do EmailTapCommand", "do MessageTapCommand", "do PinTapCommand", "do PinTapCommand Pins[1]", "do SaveCommand");
            // Removing carriage returns lets the check pass whatever line endings the output uses.
            Assert.Contains("sms to :\nhttp://here.com/map=50.01,14,16", Output.ToString().Replace("\r", ""));
            Assert.Equal("Start", page.Waypoints[1].Pin.Title);
            Do("do RemovePinCommand Waypoints[1]", "back");
            Restart();
            // After Restart the trip is reopened from the list before its view model is fetched
            // again, because the earlier instance predates the restart.
            Do("do TripTapCommand Groups[0][0]", "do DrawWaypointsCommand");
            page = Vm<TripViewModel>();
            Assert.Equal(2, page.Trip.Pins.Count);
            Do("do WaypointHoldCommand Waypoints[0]", "do DeleteCommand", "answer ok");
            // One deletion leaves three, so the trip held four waypoints at this point.
            Assert.Equal(3, page.Waypoints.Count);
            Do("do DeleteWaypointsCommand Waypoints");
            Assert.Empty(page.Waypoints);
            Restart();
            // Checking after Restart confirms that the bulk delete reached the database.
            Assert.Empty(new DatabaseService().Waypoints);
        }
    }
}
