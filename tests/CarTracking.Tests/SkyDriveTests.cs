using System;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows.Threading;
using CarTracking.Services;
using CarTracking.ViewModel;
using CarTracking.ViewModel.Car;
using CarTracking.ViewModel.SkyDrive;
using CarTracking.ViewModel.Trip;
using Xunit;

namespace CarTracking.Tests
{
    /// <summary>The SkyDrive stand-in keeps its files in the folder SkyDrive of the isolated store.</summary>
    public class SkyDriveTests : PhoneTests
    {
        /// <summary>
        /// Writes a text file straight into the store, folder first, so a test can lay out files as
        /// if they were already on SkyDrive.
        /// </summary>
        private static void Put(string path, string text)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                store.CreateDirectory(Path.GetDirectoryName(path));
                using (var writer = new StreamWriter(store.CreateFile(path)))
                    writer.Write(text);
            }
        }

        [Fact]
        public void TripGoesUpIntoANewFolderAndComesBackWithItsWaypoints()
        {
            Launch();
            NewTrip();
            RecordTrip();
            Do("do UploadCommand");
            // Without an account, uploading goes to the settings page at pivotIndex 3 instead.
            Assert.Equal("/View/SettingsView.xaml?pivotIndex=3", Phone.Page);
            Do("signin", "back", "do UploadCommand", "do NewFolderCommand", "do SaveCommand",
                "do NewFolderCommand", "set FolderName Trips", "do SaveCommand", "do SaveFolderCommand", "back");
            // One upload writes the trip as trip_1.xml and its track as gps_1.kml into the new
            // Trips folder.
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                Assert.Equal(new[] { "gps_1.kml", "trip_1.xml" }, store.GetFileNames("SkyDrive/Trips/*").OrderBy(n => n));
            Do("do DownloadCommand", "do FileTapCommand Parent.Items[0]");
            var main = Vm<MainViewModel>();
            // The downloaded trip is added next to the original, so the one group holds the title
            // twice.
            Assert.Equal(new[] { "Morning drive", "Morning drive" }, main.Groups.Single().Select(t => t.Title));
            Do("do TripTapCommand Groups[0][0]", "do DownloadWaypointsCommand", "do FileTapCommand Parent.Items[0]");
            Assert.Equal(4, Vm<TripViewModel>().Waypoints.Count);
        }

        [Fact]
        public void WaypointsComeBackFromGpx()
        {
            Launch();
            NewTrip();
            RecordTrip();
            Do("back", "go /View/SettingsView.xaml", "set Settings.GpsFileFormat GpsFileFormats[0]", "signin", "back", "do TripTapCommand Groups[0][0]");
            // A phone set to Saudi Arabic counts years in the Hijri calendar; the file keeps Gregorian ones.
            UiLoop.Current.Post(_ => CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("ar-SA"), null);
            // Upload, a delete of all waypoints and download all run under the ar-SA culture set
            // on the UI loop.
            Do("do UploadCommand", "do NewFolderCommand", "set FolderName Trips", "do SaveCommand", "do SaveFolderCommand",
                "do DeleteWaypointsCommand Waypoints", "do DownloadWaypointsCommand", "do FileTapCommand Parent.Items[0]");
            var page = Vm<TripViewModel>();
            // The first step, 0.01 degree of latitude, is 1111 m; the total, 2432 m, shows on the
            // last two waypoints.
            Assert.Equal(new[] { 0, 1111, 2432, 2432 }, page.Waypoints.Select(w => w.Distance));
            Assert.All(page.Waypoints, w => Assert.Equal(DateTime.UtcNow.Year, w.AbsoluteTime.Year));
        }

        [Fact]
        public void FoldersAreBrowsedAndDeletedAndAWrongFileIsRefused()
        {
            Launch();
            Put("SkyDrive/Trips/bad.xml", "not a trip");
            Put("SkyDrive/Trips/Old/old.xml", "<trip/>");
            Do("signin", "do DownloadCommand", "do FolderTapCommand Parent.Items[0]");
            var folders = Vm<FoldersViewModel>();
            // The folder is listed before the file.
            Assert.Equal(new[] { "Old", "bad.xml" }, folders.Parent.Items.Select(o => o.Name));
            Do("do FileTapCommand Parent.Items[1]", "answer ok");
            Assert.Contains("[XML] The file format is incorrect.", Output.ToString());
            Put("SkyDrive/Trips/new.xml", "<trip/>");
            // RefreshFolderCommand lists the new.xml put in after browsing, and cancelling the
            // delete keeps all three items.
            Do("do DownloadCommand", "do RefreshFolderCommand", "do DeleteObjectCommand Parent.Items[1]", "answer cancel");
            Assert.Equal(3, folders.Parent.Items.Count);
            Do("do DeleteObjectCommand Parent.Items[1]", "answer ok", "do ParentFolderCommand");
            Assert.Equal("SkyDrive", folders.Parent.Name);
            // Deleting the Trips folder from the root takes its files and the Old folder with it,
            // leaving no directory under SkyDrive.
            Do("do DeleteObjectCommand Parent.Items[0]", "answer ok");
            Assert.Empty(folders.Parent.Items);
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                Assert.Empty(store.GetDirectoryNames("SkyDrive/*"));
        }

        [Fact]
        public void OnlyNewCarsAreDownloadedAndTheAccountShowsItsQuota()
        {
            Launch();
            const string cars = "<cars unit=\"Metric\"><car><name>Golf</name><consumption>6.5</consumption></car><car><name>Fabia</name><consumption>5.5</consumption></car></cars>";
            Put("SkyDrive/cars.xml", cars);
            Do("go /View/Car/CarsView.xaml", "do NewCommand", "set Car.Name Golf", "set Consumption 30", "do SaveCommand", "do DownloadCommand", "signin");
            var settings = Vm<SettingsViewModel>();
            Assert.Equal(Environment.UserName, settings.Name);
            Assert.Equal(cars.Length, settings.Quota - settings.Available);
            Do("back", "do DownloadCommand", "do FileTapCommand Parent.Items[0]");
            // Golf is already on the phone, so only Fabia is added from the file.
            Assert.Equal(new[] { "Golf", "Fabia" }, Vm<CarsViewModel>().Cars.Select(c => c.Name));
            Do("signout");
            Assert.Equal("0.0 B free of 0.0 B", settings.QuotaText);
            Restart();
            Assert.Equal(2, new DatabaseService().Cars.Count());
        }
    }
}
