using System.Linq;
using CarTracking.Services;
using CarTracking.ViewModel;
using Xunit;

namespace CarTracking.Tests
{
    public class TripsTests : PhoneTests
    {
        [Fact]
        public void NewTripWithNewCarIsSavedAndListed()
        {
            Launch();
            Do("do NewTripCommand", "do CarTapCommand", "do NewCommand", "set Car.Name Golf", "set Consumption 30", "do SaveCommand",
                "do CarTapCommand Cars[0]", "set Trip.Title Morning drive", "set FuelPrice 4", "do SaveCommand");
            Assert.Equal("/View/Trip/TripView.xaml", Phone.Page);
            Do("back");
            var trip = Assert.Single(Vm<MainViewModel>().Groups.Single());
            Assert.Equal("Golf", trip.Car.Name);
            Restart();
            Assert.Equal("Morning drive", new DatabaseService().Trips.Single().Title);
        }
    }
}
