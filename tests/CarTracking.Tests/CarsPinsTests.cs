/*
 * Drives the car and pin lists through the text-mode phone the way a user would, answering each
 * message box with an answer line, then restarts and reads the store directly. Each test adds
 * items, renames one, gives one to a trip or waypoint, and checks that a delete of the used one is
 * refused while an unused one goes.
 */
using System.Linq;
using CarTracking.Extensions;
using CarTracking.Services;
using CarTracking.ViewModel.Car;
using Xunit;

namespace CarTracking.Tests
{
    public class CarsPinsTests : PhoneTests
    {
        [Fact]
        public void CarsAreAddedEditedAndDeletedUnlessUsed()
        {
            Launch();
            // The second Golf needs an ok, and the list checked next still holds one Golf, so the
            // repeated name is not added; Fabia, then at Cars[1], becomes Octavia.
            Do("do NewTripCommand", "do CarTapCommand", "do NewCommand", "set Car.Name Golf", "set Consumption 30", "do SaveCommand",
                "do NewCommand", "set Car.Name Golf", "set Consumption 25", "do SaveCommand", "answer ok",
                "do NewCommand", "set Car.Name Fabia", "set Consumption 25", "do SaveCommand",
                "do EditCommand Cars[1]", "set Car.Name Octavia", "do SaveCommand");
            Assert.Equal(new[] { "Golf", "Octavia" }, Vm<CarsViewModel>().Cars.Select(c => c.Name));
            // Golf is given to a trip, so its delete takes two oks and ends in a cannot-be-deleted
            // message; Octavia's delete is cancelled, so both cars remain.
            Do("do CarTapCommand Cars[0]", "set Trip.Title Morning drive", "set FuelPrice 4", "do SaveCommand", "back", "go /View/Car/CarsView.xaml",
                "do DeleteCommand Cars[0]", "answer ok", "answer ok", "do DeleteCommand Cars[1]", "answer cancel");
            Assert.Contains("cannot be deleted", Output.ToString());
            Assert.Equal(2, Vm<CarsViewModel>().Cars.Count);
            Do("do DeleteCommand Cars[1]", "answer ok");
            Restart();
            Assert.Equal("Golf", new DatabaseService().Cars.Single().Name);
        }

        [Fact]
        public void PinsAreAddedEditedAndDeletedUnlessUsed()
        {
            Launch();
            NewTrip();
            RecordTrip();
            // New pins come after None, Start and Finish: Home at Pins[3], Work at Pins[4]
            // (renamed Office and made red), Spare at Pins[5]. Home is given to the second
            // waypoint, so its delete is refused and only Spare goes.
            Do("do WaypointHoldCommand Waypoints[1]", "do PinTapCommand",
                "do NewCommand", "set Pin.Title Home", "do SaveCommand", "do NewCommand", "set Pin.Title Work", "do SaveCommand",
                "do NewCommand", "set Pin.Title Spare", "do SaveCommand", "do EditCommand Pins[4]", "set Pin.Title Office", "set Color Red", "do SaveCommand",
                "do PinTapCommand Pins[3]", "do SaveCommand",
                "do WaypointHoldCommand Waypoints[1]", "do PinTapCommand", "do DeleteCommand Pins[3]", "answer ok", "answer ok",
                "do DeleteCommand Pins[5]", "answer ok");
            Assert.Contains("Home] This pin is in use", Output.ToString());
            Restart();
            var pins = new DatabaseService().Pins.ToList();
            Assert.Equal(new[] { "None", "Start", "Finish", "Home", "Office" }, pins.Select(p => p.Title));
            Assert.Equal(AccentColor.Red, pins[4].Color);
            Assert.Equal("Home", new DatabaseService().Waypoints.ToList()[1].Pin.Title);
        }
    }
}
