using System.Linq;
using CarTracking.Services;
using CarTracking.ViewModel;
using Xunit;

namespace CarTracking.Tests
{
    public class TripsTests : PhoneTests
    {
        private const string NewTrip = "do NewTripCommand|do CarTapCommand|do NewCommand|set Car.Name Golf|set Consumption 30|do SaveCommand|do CarTapCommand Cars[0]|set Trip.Title Morning drive|set FuelPrice 4|do SaveCommand";

        [Fact]
        public void NewTripWithNewCarIsSavedAndListed()
        {
            Launch();
            Do(NewTrip.Split('|'));
            Assert.Equal("/View/Trip/TripView.xaml", Phone.Page);
            Do("back");
            var trip = Assert.Single(Vm<MainViewModel>().Groups.Single());
            Assert.Equal("Golf", trip.Car.Name);
            Restart();
            Assert.Equal("Morning drive", new DatabaseService().Trips.Single().Title);
        }

        [Fact]
        public void RecordedTripKeepsItsWaypointsAfterRestart()
        {
            Launch();
            Do(NewTrip.Split('|'));
            Do("do StartCommand", "gps 50 14 10", "gps 50.01 14 10", "do StopCommand", "back");
            Assert.Contains("tile: Car Trip Logger | Morning drive | Golf", Output.ToString());
            Restart();
            var trip = Assert.Single(Vm<MainViewModel>().Groups.Single());
            Assert.InRange(trip.Distance, 1100, 1125);
            Assert.False(trip.IsRunning);
            Assert.True(new DatabaseService().GetWaypointsAsync(trip.Id).Result.Count >= 2);
        }

        [Fact]
        public void FavouritesFollowAndDeleteAsksFirst()
        {
            Launch();
            Do(NewTrip.Split('|'));
            Do("do AddFavouriteCommand Trip", "back");
            var main = Vm<MainViewModel>();
            Assert.Single(main.FavouriteTrips);
            Do("do TripTapCommand FavouriteTrips[0]", "do RemoveFavouriteCommand Trip", "back");
            Assert.Empty(main.FavouriteTrips);
            Do("do DeleteCommand Groups[0][0]", "answer cancel");
            Assert.Single(main.Groups);
            Do("do DeleteCommand Groups[0][0]", "answer ok");
            Assert.Empty(main.Groups);
            Assert.Empty(new DatabaseService().Trips);
        }
    }
}
