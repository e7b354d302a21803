/*
 * Checks first-launch consent and the main page: how it groups trips, the distance figures it
 * derives from waypoints, deleting a trip and the pages its commands open.
 */
using System;
using System.Linq;
using CarTracking.Model;
using CarTracking.Services;
using CarTracking.ViewModel;
using Xunit;

namespace CarTracking.Tests
{
    public class StartTests : PhoneTests
    {
        [Fact]
        public void FirstLaunchAsksForConsentOnce()
        {
            Launch(false);
            Assert.Equal("/View/PrivacyPolicyView.xaml", Phone.Page);
            Do("do OkCommand");
            Assert.Equal("/MainPage.xaml", Phone.Page);
            // After consent the privacy page is not left in the back stack, and a restart goes
            // straight to the main page.
            Assert.False(App.RootFrame.CanGoBack);
            Restart();
            Assert.Equal("/MainPage.xaml", Phone.Page);
        }

        [Fact]
        public void MainPageGroupsTripsAndOpensPages()
        {
            {
                var db = new DatabaseService();
                var car = new Car("Golf", 6.5);
                var now = DateTime.Now;
                // Today and Earlier are created now and Old two months back; only Today is a
                // favourite and gets waypoints.
                db.Trips.InsertAllOnSubmit(new[]
                {
                    new Trip { Title = "Today", Car = car, Created = now, Favourite = true },
                    new Trip { Title = "Earlier", Car = car, Created = now.AddSeconds(-1) },
                    new Trip { Title = "Old", Car = car, Created = now.AddMonths(-2) },
                });
                db.SubmitChanges();
                var today = db.Trips.First(t => t.Title == "Today");
                db.Waypoints.InsertAllOnSubmit(new[]
                {
                    new Waypoint(50, 14) { Trip = today, Pin = db.StartPin, AbsoluteTime = now.ToUniversalTime(), Distance = 1000 },
                    new Waypoint(50.1, 14) { Trip = today, Pin = db.FinishPin, AbsoluteTime = now.ToUniversalTime(), Distance = 12000, ElapsedSeconds = 600 },
                });
                db.SubmitChanges();
            }
            Launch();
            var main = Vm<MainViewModel>();
            // The two recent trips share the first group, newest first, and Old has a group of its
            // own.
            Assert.Equal(new[] { 2, 1 }, main.Groups.Select(g => g.Count));
            Assert.Equal("Today", main.Groups[0][0].Title);
            Assert.Equal("Today", Assert.Single(main.FavouriteTrips).Title);
            Do("set Settings.Unit Metric", "set SelectedPivotItem 2");
            // Today's waypoints run from 1000 m to 12000 m, so 11000 m, 11 km in metric, for both
            // today and the month, which makes today 100 percent of the month.
            Assert.Equal(11, main.TodayDistanceFormat);
            Assert.Equal(11, main.MonthDistanceFormat);
            Assert.Equal(100, main.TodayDistancePerc);
            // Deleting Today and refreshing the stats brings today's distance to 0 and leaves two
            // stored trips.
            Do("do DeleteCommand Groups[0][0]", "answer ok", "do GetStatsCommand");
            Assert.Equal(0, main.TodayDistanceFormat);
            Assert.Equal(2, new DatabaseService().Trips.Count());
            foreach (var (command, page) in new[] { ("SettingsCommand", "/View/SettingsView.xaml"), ("StatsCommand", "/View/StatsView.xaml"), ("NewTripCommand", "/View/Trip/NewTripView.xaml") })
            {
                Do("do " + command);
                Assert.Equal(page, Phone.Page);
                Do("back");
            }
            // Groups[1][0] is Old, the only trip in the older group.
            Do("do TripTapCommand Groups[1][0]");
            Assert.Equal("/View/Trip/TripView.xaml", Phone.Page);
            Assert.Equal("Old", main.SelectedTrip.Title);
        }
    }
}
