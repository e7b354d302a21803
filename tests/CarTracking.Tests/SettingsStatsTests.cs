/*
 * Checks that settings chosen on the settings page survive a restart and that trip and yearly
 * figures follow the chosen unit.
 */
using System;
using CarTracking.Maps;
using CarTracking.Units;
using CarTracking.ViewModel;
using CarTracking.ViewModel.Trip;
using Microsoft.Phone.Maps.Controls;
using Microsoft.Phone.Shell;
using Xunit;

namespace CarTracking.Tests
{
    public class SettingsStatsTests : PhoneTests
    {
        [Fact]
        public void SettingsAreKeptAndFiguresFollowTheUnit()
        {
            Launch();
            NewTrip();
            RecordTrip();
            // The file name is given with spaces around it and read back trimmed.
            Do("back", "go /View/SettingsView.xaml", "set UnitsOption Metric", "set ColorMode True", "set LockScreen True",
                "set GpsFileName  route ", "set Settings.MapLink Nokia", "set Settings.MapAutoHeading False");
            Restart();
            Do("go /View/SettingsView.xaml");
            var settings = Vm<SettingsViewModel>();
            Assert.Equal(Unit.Metric, settings.UnitsOption);
            Assert.True(settings.ColorMode && settings.LockScreen && !settings.Settings.MapAutoHeading);
            Assert.Equal("route", settings.GpsFileName);
            Assert.Equal(MapLink.Nokia, settings.Settings.MapLink);
            Do("back", "do TripTapCommand Groups[0][0]");
            var trip = Vm<TripViewModel>();
            Assert.Equal("2.4 km", trip.DistanceFormat);
            Assert.Equal(MapColorMode.Dark, trip.ColorMode);
            Assert.Equal(IdleDetectionMode.Enabled, PhoneApplicationService.Current.UserIdleDetectionMode);
            // FuelPrice 4 was entered before the switch to metric and now reads per litre: 4
            // divided by 3.785411784, the litres in a US gallon, about 1.0567.
            Assert.Equal(4 / 3.785411784, trip.FuelPrice, 4);
        }

        [Fact]
        public void StatsSumTheYearsTripsPerMonth()
        {
            Launch();
            Do("go /View/SettingsView.xaml", "set UnitsOption Metric", "back");
            NewTrip();
            RecordTrip();
            Do("back", "go /View/StatsView.xaml");
            var stats = Vm<StatsViewModel>();
            Assert.Equal(2.432, stats.Year.Months[DateTime.Now.Month - 1].Distance, 3);
            // Consumption 30 gives 0.3 per km, so with price 4 the 2.432 km cost 2.432 × 0.3 × 4,
            // about 2.918.
            Assert.Equal(2.432 * 0.3 * 4, stats.Year.Price, 3);
            Do("do PrevYearCommand");
            Assert.Equal(0, stats.Year.Distance);
            Do("do NextYearCommand", "do ConsumptionCommand");
            Assert.Equal(2.432, stats.Year.Distance, 3);
            Assert.False(stats.IsDistance);
            // A further position adds 1111 m, but the open stats page keeps its figures until
            // RefreshCommand, which raises the year to 3.543 km.
            Do("back", "do TripTapCommand Groups[0][0]", "do StartCommand", "gps 50.03 14.01 10", "do StopCommand", "back", "go /View/StatsView.xaml");
            Assert.Equal(2.432, stats.Year.Distance, 3);
            Do("do RefreshCommand");
            Assert.Equal(3.543, stats.Year.Distance, 3);
        }
    }
}
