/*
 * Drives a trip screen: it records GPS positions for one running trip, keeps that trip's distance,
 * speeds, elapsed time and fuel cost current, and toggles waypoints, pins and routes on the map.
 * Trip is read from MainViewModel on every access, while RunningTrip holds the trip being
 * recorded. Start subscribes PositionChanged, which builds and queues waypoints and passes display
 * updates to the UI thread; StopTripAsync undoes this and commits the queued rows. Map centring,
 * routes, pin reloads and trip removal are sent as Messenger messages for other parts of the app
 * to act on. Long operations clear CommandsCanExecute first and set it back at the end, and
 * SkyDrive transfers record a pending request, open the folder picker and continue when the picked
 * file or folder arrives as a message.
 */
#region Using Directives

using CarTracking.Common;
using CarTracking.Extensions;
using CarTracking.Logs;
using CarTracking.Maps;
using CarTracking.Model;
using CarTracking.Model.SkyDrive;
using CarTracking.Model.Xml;
using CarTracking.Resources;
using CarTracking.Services;
using CarTracking.Units;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Live;
using Microsoft.Phone.Maps.Controls;
using Microsoft.Phone.Maps.Services;
using Microsoft.Phone.Shell;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data.Linq;
using System.Device.Location;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml;
using Windows.Devices.Geolocation;
using TimeHelper = CarTracking.Common.TimeHelper;

#endregion

namespace CarTracking.ViewModel.Trip
{
    public class TripViewModel : ViewModelBaseEx
    {
        /// <summary>
        /// Busy flag. The CanExecute predicates of the trip, map-drawing and SkyDrive commands
        /// include this value, so setting it false while an operation runs keeps those commands
        /// from being started a second time.
        /// </summary>
        private bool _commandsCanExecute;
        private double _fuelConsumption;
        private double _heading;
        private bool _isPins;
        private bool _isRoute;
        private bool _isSelectionWaypointsEnable;
        private bool _isWaypoints;
        private GeoCoordinate _mapCenter;
        private GeoCoordinate _meLocation;
        private Visibility _meLocationMarkerVisibility;
        private double _pitch;
        private int _pivotSelectedIndex;
        private double _priceConsumption;
        /// <summary>
        /// The trip being recorded. It can differ from Trip once another trip is selected, and it
        /// is null when nothing is recording.
        /// </summary>
        private Model.Trip _runningTrip;
        private double _zoomLevel;

        private CarConsumption carConsumption;
        /// <summary>
        /// One shared token source for whichever download, upload or location fetch is in progress.
        /// RemovedFromJournal cancels it, and each of those operations sets it back to null in its
        /// finally block.
        /// </summary>
        private CancellationTokenSource cts;
        /// <summary>
        /// Together with procedure, records the SkyDrive request started by DownloadWaypoints or
        /// Upload until the Callback message handler consumes both and clears them.
        /// </summary>
        private FileFormat? fileFormat;
        private FuelPriceConverter fuelPriceConverter;
        private GpsReader gpsReader;
        private IconicTileData iconicTile;
        private LengthConverter lengthConverter;
        private MapRoute navigationRoute;
        /// <summary>
        /// Titles matching this pattern are treated as carrying no pin when waypoints are loaded
        /// from a file; see AddLoadedWaypoints.
        /// </summary>
        private Regex pinTitlePattern;
        private Common.Procedure? procedure;
        private RouteQuery routeQuery;
        private double _speed;
        /// <summary>
        /// Measures only the current recording session; TimerStart resets it, and its value is
        /// added to the trip's stored elapsed time.
        /// </summary>
        private Stopwatch stopwatch;
        /// <summary>
        /// The trip's elapsed seconds captured at TimerStart, so CreateWaypoint can stamp each
        /// waypoint with total trip time rather than session time.
        /// </summary>
        private TimeSpan stopwatchElapsedTime;
        /// <summary>
        /// First ellipse tapped in a two-tap distance measurement, held with its fill inverted
        /// until the second tap or ClearSelectedPoint.
        /// </summary>
        private Ellipse selectedPoint;
        private SpeedConverter speedConverter;
        /// <summary>
        /// Ticks every 500 ms while recording only to refresh ElapsedTime; the time itself comes
        /// from the stopwatch, not from counting ticks.
        /// </summary>
        private DispatcherTimer timer;
        private TripWriter tripWriter;

        /// <summary>
        /// The call order matters: InitCommands must run before InitMap, because setting ZoomLevel
        /// there raises CanExecuteChanged on the zoom and pitch commands, and RegisterMessenger
        /// runs last so no handler fires before the collections, commands and timer exist.
        /// </summary>
        public TripViewModel(INavigationService navigationService, DatabaseService dbService,
            ISkyDriveService skyDriveService, SettingsService settingsService)
        {
            navigation = navigationService;
            db = dbService;
            SkyDrive = skyDriveService;
            Settings = settingsService;
            Init();
            InitCommands();
            InitMap();
            InitTimer();
            RegisterMessenger();
        }

        public RelayCommand<Model.Trip> AddFavouriteCommand { get; private set; }

        public bool AddNavigationCanExecute
        {
            // Same rule as StartCanExecute: nothing may be recording and the busy flag must be
            // clear.
            get { return RunningTrip == null && CommandsCanExecute; }
        }

        public double AvgSpeed
        {
            // Speeds and distances stay metric in the model and are converted on every read
            // according to Settings.Unit, so a unit change only needs property-changed
            // notifications.
            get { return speedConverter.ConvertFromMetric(Trip.AvgSpeed, Settings.Unit); }
        }

        public bool CalculateRoutesCanExecute
        {
            // Routing needs at least two points, so a null list or a single waypoint keeps this
            // disabled, whereas drawing waypoints needs only one.
            get { return Trip.Waypoints != null && Trip.Waypoints.Count > 1 && CommandsCanExecute; }
        }

        public RelayCommand CalculateRoutesCommand { get; private set; }

        public string CarConsumption
        {
            // Formats the car's converted consumption with one decimal, so a converted value of
            // 7.04 prints as 7.0 followed by the unit text.
            get
            {
                string unit = Settings.Unit == Unit.Metric
                    ? AppResources.Lpk
                    : AppResources.Mpg;

                return
                    string.Format("{0:0.0} {1}",
                        carConsumption.ConvertFromMetric(Trip.Car.Consumption, Settings.Unit), unit);
            }
        }

        public bool ClearMapCanExecute
        {
            // Enabled only while something is shown; the IsRoute, IsWaypoints and IsPins setters
            // raise ClearMapCommand.CanExecuteChanged so this gets re-evaluated.
            get { return (IsRoute || IsWaypoints || IsPins) && CommandsCanExecute; }
        }

        public RelayCommand ClearMapCommand { get; private set; }

        public global::Microsoft.Phone.Maps.Controls.MapColorMode ColorMode
        {
            get
            {
                return Settings.MapColorMode ? MapColorMode.Dark : MapColorMode.Light;
            }
        }

        public bool CommandsCanExecute
        {
            get { return _commandsCanExecute; }
            private set
            {
                // Set returns true only on an actual change, so assigning the same value again
                // does not make every command re-query its predicate.
                if (Set(() => CommandsCanExecute, ref _commandsCanExecute, value))
                {
                    StartCommand.RaiseCanExecuteChanged();
                    StopCommand.RaiseCanExecuteChanged();
                    AddFavouriteCommand.RaiseCanExecuteChanged();
                    RemoveFavouriteCommand.RaiseCanExecuteChanged();
                    EditCommand.RaiseCanExecuteChanged();
                    UploadCommand.RaiseCanExecuteChanged();
                    DeleteCommand.RaiseCanExecuteChanged();
                    DrawRoutesCommand.RaiseCanExecuteChanged();
                    DrawWaypointsCommand.RaiseCanExecuteChanged();
                    DrawPinsCommand.RaiseCanExecuteChanged();
                    CalculateRoutesCommand.RaiseCanExecuteChanged();
                    ClearMapCommand.RaiseCanExecuteChanged();
                    DownloadWaypointsCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public string CurrencySymbol
        {
            get { return RegionInfo.CurrentRegion.CurrencySymbol; }
        }

        public bool DeleteCanExecute
        {
            // A running trip cannot be deleted; the busy flag must also be clear.
            get { return CommandsCanExecute && !Trip.IsRunning; }
        }

        public RelayCommand<Model.Trip> DeleteCommand { get; private set; }

        public RelayCommand<Waypoint> DeleteWaypointCommand { get; private set; }

        public RelayCommand<IList> DeleteWaypointsCommand { get; private set; }

        public double Distance
        {
            get { return lengthConverter.ConvertFromMetric(Trip.Distance, Settings.Unit); }
        }

        public string DistanceFormat
        {
            // N1 keeps one decimal with group separators, so 1234.56 prints as 1,234.6 in an
            // English culture.
            get { return string.Format("{0:N1} {1}", Distance, DistanceUnit); }
        }

        public string DistanceUnit
        {
            get { return lengthConverter.GetUnitName(Settings.Unit); }
        }

        public ObservableCollection<RouteManeuver> Directions { get; set; }

        public bool DownloadWaypointsCanExecute
        {
            // Downloading replaces every waypoint of the trip, so it is blocked while the trip
            // records new ones.
            get { return !Trip.IsRunning && CommandsCanExecute; }
        }

        public RelayCommand DownloadWaypointsCommand { get; private set; }

        public bool DrawPinsCanExecute
        {
            get { return Trip.Pins != null && Trip.Pins.Count > 0 && CommandsCanExecute; }
        }

        public RelayCommand DrawPinsCommand { get; private set; }

        public RelayCommand DrawRoutesCommand { get; private set; }

        public bool DrawRoutesCanExecute
        {
            get { return Trip.Waypoints != null && Trip.Waypoints.Count > 1 && CommandsCanExecute; }
        }

        public bool DrawWaypointsCanExecute
        {
            get { return Trip.Waypoints != null && Trip.Waypoints.Count > 0 && CommandsCanExecute; }
        }

        public RelayCommand DrawWaypointsCommand { get; private set; }

        public RelayCommand EditCommand { get; private set; }

        public TimeSpan ElapsedTime
        {
            // While running, the live session time is added to the stored total: 10:00 stored plus
            // 2:30 on the stopwatch shows 12:30. When stopped, only the stored value is shown.
            get { return Trip.IsRunning ? stopwatch.Elapsed.Add(Trip.ElapsedTime) : Trip.ElapsedTime; }
        }

        public double FuelConsumption
        {
            get { return _fuelConsumption; }
            // Written only by CalculateConsumption, so it changes only when that method runs, not
            // on each read.
            private set { Set(() => FuelConsumption, ref _fuelConsumption, value); }
        }

        public string FuelConsumptionUnit
        {
            get { return Settings.Unit == Unit.Metric ? AppResources.Litre : AppResources.Gallon; }
        }

        public double FuelPrice
        {
            get { return fuelPriceConverter.ConvertFromMetric(Trip.FuelPrice, Settings.Unit); }
        }

        public string FuelPriceUnit
        {
            get
            {
                string unit = Settings.Unit == Unit.Metric
                    ? AppResources.Litre
                    : AppResources.Gallon;

                // Combines the region's currency symbol, a slash and the volume unit name.
                return CurrencySymbol + " / " + unit;
            }
        }

        public double Heading
        {
            get { return _heading; }
            // Changed in steps of 2 by the heading commands and used as the map course whenever
            // auto-heading is off or the fix has no course.
            set { Set(() => Heading, ref _heading, value); }
        }

        public RelayCommand HeadingLeftCommand { get; private set; }

        public RelayCommand HeadingRightCommand { get; private set; }

        private bool IsPins
        {
            get { return _isPins; }
            set
            {
                // Tracks whether pins are shown; DrawPins uses it as a toggle between showing and
                // hiding.
                if (Set(() => IsPins, ref _isPins, value))
                {
                    ClearMapCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private bool IsRoute
        {
            get { return _isRoute; }
            set
            {
                if (Set(() => IsRoute, ref _isRoute, value))
                {
                    ClearMapCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool IsSelectionWaypointsEnable
        {
            get { return _isSelectionWaypointsEnable; }
            set
            {
                Set(() => IsSelectionWaypointsEnable, ref _isSelectionWaypointsEnable, value);
            }
        }

        private bool IsWaypoints
        {
            get { return _isWaypoints; }
            set
            {
                if (Set(() => IsWaypoints, ref _isWaypoints, value))
                {
                    ClearMapCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public GeoCoordinate MapCenter
        {
            get { return _mapCenter; }
            set { Set(() => MapCenter, ref _mapCenter, value); }
        }

        public RelayCommand MapFullScreenCommand { get; private set; }

        public double MaxSpeed
        {
            get { return speedConverter.ConvertFromMetric(Trip.MaxSpeed, Settings.Unit); }
        }

        public GeoCoordinate MeLocation
        {
            get { return _meLocation; }
            protected set { Set(() => MeLocation, ref _meLocation, value); }
        }

        public Visibility MeLocationMarker
        {
            get { return _meLocationMarkerVisibility; }
            // Set with broadcast true, so each change is also sent as a PropertyChangedMessage
            // through the Messenger, not only raised for bindings.
            private set { Set(() => MeLocationMarker, ref _meLocationMarkerVisibility, value, true); }
        }

        public RelayCommand NavigatedFromCommand { get; private set; }

        public RelayCommand NavigatedToCommand { get; private set; }

        public ObservableCollection<Waypoint> Pins { get; private set; }

        public RelayCommand<Waypoint> PinTapCommand { get; private set; }

        public int PivotSelectedIndex
        {
            get { return _pivotSelectedIndex; }
            set { Set(() => PivotSelectedIndex, ref _pivotSelectedIndex, value); }
        }

        public double Pitch
        {
            get { return _pitch; }
            set
            {
                // Pitch bounds decide whether tilting further is possible, so both pitch commands
                // are re-queried on each change.
                if(Set(() => Pitch, ref _pitch, value))
                {
                    PitchDownCommand.RaiseCanExecuteChanged();
                    PitchUpCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool PitchDownCanExecute
        {
            // Tilting is possible only when zoomed in beyond 6 and below the 75 limit that
            // PitchDown clamps to.
            get { return ZoomLevel > 6 && Pitch < MapParams.MaxPitch; }
        }

        public RelayCommand PitchDownCommand { get; private set; }

        public bool PitchUpCanExecute
        {
            // Allowed only above zoom 6 and while any tilt remains to undo.
            get { return ZoomLevel > 6 && Pitch > MapParams.MinPitch; }
        }

        public RelayCommand PitchUpCommand { get; private set; }

        public double PriceConsumption
        {
            get { return _priceConsumption; }
            private set { Set(() => PriceConsumption, ref _priceConsumption, value); }
        }

        public RelayCommand<Model.Trip> RemoveFavouriteCommand { get; private set; }

        public RelayCommand RemovedFromJournalCommand { get; private set; }

        public RelayCommand<Waypoint> RemovePinCommand { get; private set; }

        public Model.Trip RunningTrip
        {
            get { return _runningTrip; }
            // Broadcast like MeLocationMarker, so Messenger listeners learn when recording starts
            // or stops.
            private set { Set(() => RunningTrip, ref _runningTrip, value, true); }
        }

        public Waypoint SelectedWaypoint { get; private set; }

        public double Speed
        {
            // _speed keeps the last raw value; the getter reports 0 whenever the selected trip is
            // not running, even if an older value remains in the field.
            get { return Trip.IsRunning ? speedConverter.ConvertFromMetric(_speed, Settings.Unit) : 0; }
            private set
            {
                if (Set(() => Speed, ref _speed, value))
                {
                    // SpeedFormat is built from Speed, so it must be announced with every speed
                    // change.
                    RaisePropertyChanged(() => SpeedFormat);
                }
            }
        }

        public string SpeedFormat
        {
            get { return string.Format("{0:N0} {1}", Speed, SpeedUnit); }
        }

        public string SpeedUnit
        {
            get { return speedConverter.GetUnitName(Settings.Unit); }
        }

        public bool StartCanExecute
        {
            // Only one trip can record at a time: Start stays disabled while any RunningTrip
            // exists, even when a different trip is selected.
            get { return RunningTrip == null && CommandsCanExecute; }
        }

        public RelayCommand StartCommand { get; private set; }

        public bool StopCanExecute
        {
            // Depends on the selected trip, so stopping is offered only while the recording trip
            // is the one on screen.
            get { return Trip.IsRunning && CommandsCanExecute; }
        }

        public RelayCommand StopCommand { get; private set; }

        public Model.Trip Trip
        {
            // Read from MainViewModel on every access, so two reads can return different trips;
            // async methods copy it into a local first and, as CalculateRoute does, compare again
            // before touching displayed properties.
            get { return SimpleIoc.Default.GetInstance<MainViewModel>().SelectedTrip; }
        }

        public bool UploadCanExecute
        {
            get { return CommandsCanExecute && !Trip.IsRunning; }
        }

        public RelayCommand UploadCommand { get; private set; }

        public ObservableCollection<Waypoint> Waypoints { get; private set; }

        public RelayCommand<Waypoint> WaypointHoldCommand { get; private set; }

        public RelayCommand<Ellipse> WaypointTapCommand { get; private set; }

        public RelayCommand WaypointsLoadedCommand { get; private set; }

        public bool ZoomInCanExecute
        {
            // 20 is the same ceiling ZoomIn clamps to.
            get { return ZoomLevel < MapParams.MaxZoomLevel; }
        }

        public RelayCommand ZoomInCommand { get; private set; }

        public double ZoomLevel
        {
            get { return _zoomLevel; }
            set
            {
                // Pitch availability also depends on zoom, so the pitch commands are re-queried
                // together with the zoom commands.
                if (Set(() => ZoomLevel, ref _zoomLevel, value))
                {
                    ZoomInCommand.RaiseCanExecuteChanged();
                    ZoomOutCommand.RaiseCanExecuteChanged();
                    PitchDownCommand.RaiseCanExecuteChanged();
                    PitchUpCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool ZoomOutCanExecute
        {
            // 1 is the floor ZoomOut clamps to and the level InitMap starts from.
            get { return ZoomLevel > MapParams.MinZoomLevel; }
        }

        public RelayCommand ZoomOutCommand { get; private set; }

        private void AddFavourite(Model.Trip trip)
        {
            // The flag is set here and the message lets receivers of the AddFavourite notification
            // react to it.
            trip.Favourite = true;

            Messenger.Default.Send(new NotificationMessage<Model.Trip>(trip, "AddFavourite"));
        }

        private void AddLoadedWaypoints(Model.Trip trip, IList<Waypoint> waypoints)
        {
            // An empty list does nothing; otherwise each loaded waypoint is bound to the trip,
            // pinned or unpinned, added to the view, then stored in one batch.
            if (waypoints.Count > 0)
            {
                bool reloadPins = false;

                for (int i = 0; i < waypoints.Count; i++)
                {
                    Waypoint waypoint = waypoints[i];
                    waypoint.Trip = trip;
                    // Loaded points start hidden; DrawWaypoints later makes them visible.
                    waypoint.Visibility = Visibility.Collapsed;

                    // IsMatch is unanchored and case-insensitive, so "WPT012" and "stop wpt123"
                    // both match and get the none pin, while a title like "Home" goes through the
                    // lookup below.
                    if (waypoint.Pin == null || pinTitlePattern.IsMatch(waypoint.Pin.Title))
                    {
                        waypoint.Pin = db.NonePin;
                    }
                    else
                    {
                        // A title with a stored pin takes that pin; a title without one keeps the
                        // pin object read from the file and asks for a pin reload. In both cases
                        // the waypoint joins trip.Pins, which must already be loaded.
                        Model.Pin pin = db.GetPin(waypoint.Pin.Title);

                        if (pin != null)
                        {
                            waypoint.Pin = pin;
                        }
                        else
                        {
                            reloadPins = true;
                        }

                        trip.Pins.Add(waypoint);
                    }

                    Waypoints.Add(waypoint);
                }

                // The loaded list replaces trip.Waypoints, so the view collection and the trip
                // refer to the same waypoint objects.
                trip.Waypoints = waypoints;
                trip.LastWaypoint = waypoints.Last();

                try
                {
                    // InsertAllOnSubmit only queues the rows; SubmitChanges writes them now, and
                    // ContinueOnConflict attempts every change before reporting conflicts.
                    db.Waypoints.InsertAllOnSubmit(trip.Waypoints);
                    db.SubmitChanges(ConflictMode.ContinueOnConflict);
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }

                if (reloadPins)
                {
                    // Sent once after the loop, however many titles were missing from the stored
                    // pins.
                    Messenger.Default.Send(new NotificationMessage("Reload"), "Pins");
                }

                // Centres on the final loaded point at zoom 10 with north up.
                MapSetView(trip.LastWaypoint, 10, 0, MapAnimationKind.Default);
            }
        }

        private void AddPin(Model.Trip trip, Waypoint waypoint, Model.Pin pin)
        {
            // The waypoint is added to both the view's Pins and the trip's Pins so showing and
            // saving stay consistent.
            waypoint.Pin = pin;

            Pins.Add(waypoint);
            trip.Pins.Add(waypoint);

            IsPins = true;
        }

        private void AddRoute(MapRoute mapRoute, RouteViewKind kind = RouteViewKind.UserDefined)
        {
            mapRoute.RouteViewKind = kind;

            // Only user-drawn routes take the phone accent colour; navigation routes added with
            // Default keep their own colour.
            if (kind == RouteViewKind.UserDefined)
            {
                mapRoute.Color = phoneAccentBrush.Color;
            }

            Messenger.Default.Send(new NotificationMessage<MapRoute>(mapRoute, "Add"));
        }

        private void AddWaypoint(Waypoint waypoint)
        {
            Waypoints.Add(waypoint);

            IsWaypoints = true;
        }

        private double CalculateAvgSpeed(Waypoint waypoint)
        {
            // Zero or negative elapsed time returns 0 instead of dividing by zero.
            if (waypoint.ElapsedSeconds <= 0)
            {
                return 0;
            }

            // Cumulative distance over total trip seconds, rounded to five decimals: a waypoint at
            // 1000 m after 120 s gives 8.33333.
            return Math.Round(waypoint.Distance / TimeSpan.FromSeconds(waypoint.ElapsedSeconds).TotalSeconds, 5);
        }

        private void CalculateConsumption()
        {
            // Fuel follows the trip's total distance and the car's rated consumption in the chosen
            // units, and cost multiplies it by the converted price: 10 units of fuel at 1.5 per
            // unit gives 15.
            FuelConsumption = carConsumption.Calculate(Trip.Distance, Trip.Car.Consumption, Settings.Unit);
            PriceConsumption = FuelConsumption * fuelPriceConverter.ConvertFromMetric(Trip.FuelPrice, Settings.Unit);
        }

        /// <summary>
        /// Queries a road route for each consecutive pair of waypoints and rewrites every
        /// waypoint's cumulative distance from those road lengths, then rebuilds the trip totals.
        /// </summary>
        private async void CalculateRoute()
        {
            // Kept in a local because Trip may change to another selection while the route queries
            // are awaited.
            Model.Trip trip = Trip;

            SetProgressBar(AppResources.Calculating);

            CommandsCanExecute = false;

            int distance = 0;

            // Each pair is queried on its own; with segments A-B of 1200 m and B-C of 800 m, B
            // gets 1200, C gets 2000 and the trip distance becomes 2000.
            for (int i = 0; i < trip.Waypoints.Count - 1; i++)
            {
                // The shared routeQuery is reused, so its optimisation setting comes from InitMap
                // or from the last InitNavigation.
                routeQuery.Waypoints = new List<GeoCoordinate>
                {
                    trip.Waypoints[i],
                    trip.Waypoints[i + 1],
                };

                try
                {
                    Route route = await routeQuery.GetRouteAsync();

                    var mapRoute = new MapRoute(route);

                    distance += route.LengthInMeters;

                    trip.Waypoints[i + 1].Distance = distance;
                }
                catch (TaskCanceledException ex)
                {
                    Log.Write(ex);

                    CommandsCanExecute = true;
                    ResetProgressBar();

                    return;
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
            }

            trip.Distance = distance;
            // Max needs a non-empty list, which the command's CanExecute requires by asking for at
            // least two waypoints.
            trip.MaxSpeed = trip.Waypoints.Max(wpt => wpt.Speed);
            trip.AvgSpeed = CalculateAvgSpeed(trip.LastWaypoint);

            // Displayed values are refreshed only if the trip that was calculated is still the
            // selected one.
            if (Trip == trip)
            {
                RaisePropertyChanged(() => MaxSpeed);
                RaisePropertyChanged(() => AvgSpeed);
                RaisePropertyChanged(() => Distance);
                RaisePropertyChanged(() => DistanceFormat);

                CalculateConsumption();
            }

            CommandsCanExecute = true;

            ResetProgressBar();
        }

        private void ChangePin(Model.Pin pin)
        {
            // Receives the pin chosen on the waypoint page opened by WaypointHold. Going from Id 1
            // to another Id adds the waypoint to both pin lists, choosing Id 1 removes it from
            // them, and any other change only swaps the Pin.
            if (!SelectedWaypoint.Pin.Equals(pin))
            {
                if (SelectedWaypoint.Pin.Id == 1 && pin.Id != 1)
                {
                    AddPin(Trip, SelectedWaypoint, pin);
                }
                else if (pin.Id == 1)
                {
                    RemovePin(Trip, SelectedWaypoint);
                }
                else
                {
                    SelectedWaypoint.Pin = pin;
                }
            }
        }

        public override void Cleanup()
        {
            // A recording trip has its name on the live tile, so the tile's wide lines are blanked
            // before cleanup.
            if (RunningTrip != null)
            {
                ResetTile();
            }

            base.Cleanup();
        }

        /// <summary>
        /// Command version: hides everything but keeps the collections so a later draw can show the
        /// same items again.
        /// </summary>
        private void ClearMap()
        {
            SetProgressBar();

            CommandsCanExecute = false;

            // reset map
            ClearMap(false);

            CommandsCanExecute = true;

            ResetProgressBar();
        }

        /// <summary>
        /// With clear false, items are only hidden and keep their places in the collections; with
        /// true, the collections are emptied.
        /// </summary>
        private void ClearMap(bool clear = false)
        {
            ClearPins(clear);
            ClearRoute();
            ClearWaypoints(clear);
        }

        private void ClearPins(bool clear = false)
        {
            if (clear)
            {
                Pins.Clear();
            }
            else
            {
                // Visibility is set on each entry's Pin object rather than on the waypoint,
                // matching what DrawPins sets when showing them.
                for (int i = 0; i < Pins.Count; i++)
                {
                    Pins[i].Pin.Visibility = Visibility.Collapsed;
                }
            }

            IsPins = false;
        }

        private void ClearSelectedPoint()
        {
            // Undoes the highlight from WaypointTap by inverting the fill again.
            if (selectedPoint != null)
            {
                selectedPoint.Fill = selectedPoint.Fill.InvertColor();
                selectedPoint = null;
            }
        }

        private void ClearRoute()
        {
            Model.Trip trip = Trip;

            // Only the user-drawn route is stored on trip.MapRoute; the navigation route is
            // removed separately by ResetNavigation.
            if (trip.MapRoute != null)
            {
                RemoveRoute(trip.MapRoute);
            }

            IsRoute = false;
        }

        private void ClearWaypoints(bool clear = false)
        {
            // A half-finished two-tap measurement is dropped together with the points it refers
            // to.
            ClearSelectedPoint();

            if (clear)
            {
                Waypoints.Clear();
            }
            else
            {
                for (int i = 0; i < Waypoints.Count; i++)
                {
                    Waypoints[i].Visibility = Visibility.Collapsed;
                }
            }

            IsWaypoints = false;
        }

        /// <summary>
        /// Builds a waypoint from a fix and extends RunningTrip's running distance; RunningTrip
        /// must be non-null when this is called, including for the final fix in StopTripAsync.
        /// </summary>
        private Waypoint CreateWaypoint(GeoCoordinate coordinate, Model.Trip trip)
        {
            double course = 0;
            double speed = 0;

            // A fix without speed or course reports NaN, which is replaced by 0 so the maximum
            // speed and average calculations stay numeric.
            if (!double.IsNaN(coordinate.Speed))
            {
                speed = coordinate.Speed;
            }

            if (!double.IsNaN(coordinate.Course))
            {
                course = coordinate.Course;
            }

            // ElapsedSeconds is total trip time: 120 s stored before this session plus 35.6 s on
            // the stopwatch rounds to 156.
            var waypoint = new Waypoint(
                coordinate.Latitude, coordinate.Longitude, coordinate.Altitude, speed, course)
                {
                    AbsoluteTime = DateTime.UtcNow,
                    ElapsedSeconds =
                        Math.Round(stopwatch.Elapsed.Add(stopwatchElapsedTime).TotalSeconds, 0),
                    Trip = trip,
                    Pin = db.NonePin,
                };

            if (RunningTrip.LastWaypoint != null)
            {
                // The step length is truncated to whole metres, so 12.9 m adds 12; the first
                // waypoint of a trip has no previous point and keeps the default distance.
                RunningTrip.Distance += (int)coordinate.GetDistanceTo(RunningTrip.LastWaypoint);

                waypoint.Distance = RunningTrip.Distance;
            }

            return waypoint;
        }

        private void Delete(Model.Trip trip)
        {
            SetProgressBar();

            CommandsCanExecute = false;

            // Only the message is sent here; removing the trip is left to the handler of the
            // Remove notification.
            Messenger.Default.Send(new NotificationMessage<Model.Trip>(trip, "Remove"));

            CommandsCanExecute = true;

            ResetProgressBar();
        }

        private void DeleteAllWaypoints(Model.Trip trip)
        {
            // Clears the map collections first so no removed waypoint stays visible.
            ClearMap(true);

            try
            {
                // DeleteAllOnSubmit enumerates trip.Waypoints, so it has to run before the lists
                // are cleared below or nothing would be deleted.
                db.Waypoints.DeleteAllOnSubmit(trip.Waypoints);
                db.SubmitChanges(ConflictMode.ContinueOnConflict);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }

            trip.Waypoints.Clear();
            trip.Pins.Clear();
        }

        private void DeleteWaypoint(Waypoint waypoint)
        {
            // The comparison is by reference to the shared none pin; any other pin means the
            // waypoint must also leave both pin lists.
            if (waypoint.Pin != db.NonePin)
            {
                RemovePin(Trip, waypoint);
            }
            Trip.Waypoints.Remove(waypoint);
            Waypoints.Remove(waypoint);

            // Removing the last waypoint leaves nothing to show, so the map flags and the drawn
            // route are reset.
            if (Trip.Waypoints.Count == 0)
            {
                IsWaypoints = false;
                IsPins = false;

                ClearRoute();
            }

            try
            {
                // Unlike recorded waypoints, which are only queued, a deletion is written at once.
                db.Waypoints.DeleteOnSubmit(waypoint);
                db.SubmitChanges(ConflictMode.ContinueOnConflict);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        private async void DisableGeolocator()
        {
            // Runs when location services are switched off, so the trip is stopped without trying
            // to get a final fix.
            await StopTripAsync(false);

            App.Geolocator.PositionChanged -= PositionChanged;
        }

        private void DownloadWaypoints()
        {
            if (!SignIn())
            {
                return;
            }

            // Announces the request; procedure and fileFormat stay set so the Callback handler can
            // answer it once the folder view asks for it.
            Messenger.Default.Send(new SkyDriveMessage(GetType(), Procedure.Load, FileFormat.Gpx | FileFormat.Kml));

            procedure = Common.Procedure.Load;
            fileFormat = FileFormat.Gpx | FileFormat.Kml;

            navigation.NavigateTo("/View/SkyDrive/FoldersView.xaml", false);
        }

        /// <summary>
        /// Downloads a GPX or KML file picked in the folder view and replaces the selected trip's
        /// waypoints with its contents.
        /// </summary>
        private async void DownloadWaypoints(Model.SkyDrive.File file)
        {
            var trip = Trip;

            SetProgressBar(AppResources.Downloading);

            CommandsCanExecute = false;

            cts = new CancellationTokenSource();

            var progress = new Progress<LiveOperationProgress>(
                (p => { }));

            // Only the extension "gpx" selects the GPX reader; every other extension is parsed as
            // KML.
            if(file.Extension == "gpx")
            {
                gpsReader = new GpxReader();
            } 
            else
            {
                gpsReader = new KmlReader();
            }

            // Existing waypoints are deleted before the download begins.
            if (trip.Waypoints.Count > 0)
            {
                DeleteAllWaypoints(trip);
            }

            try
            {
                // A null stream adds nothing and the method continues to reset the busy state.
                Stream stream = await SkyDrive.DownloadFileAsync(file.Id, cts.Token, progress);

                if (stream != null)
                {
                    ProgressText = AppResources.Working;

                    using (var reader = new StreamReader(stream))
                    {
                        // The whole file is read into a string before parsing, and the parsed list
                        // goes straight to AddLoadedWaypoints.
                        AddLoadedWaypoints(trip, gpsReader.Read(reader.ReadToEnd()));
                    }
                }
            }
            catch (TaskCanceledException ex)
            {
                Log.Write(ex);
            }
            catch (LiveConnectException ex)
            {
                Log.Write(ex);

                DialogMessage(AppResources.SkyDrive, AppResources.NoInternet);
            }
            catch (XmlException ex)
            {
                Log.Write(ex);

                DialogMessage(AppResources.Gpx, AppResources.IncorrectFileFormat);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            finally
            {
                cts = null;
            }

            CommandsCanExecute = true;

            ResetProgressBar();
        }
        /// <summary>
        /// Toggles pins: when shown they are hidden, otherwise they are shown, filling the view
        /// collection from trip.Pins on the first draw.
        /// </summary>
        private void DrawPins()
        {
            Model.Trip trip = Trip;

            SetProgressBar(AppResources.Loading);

            CommandsCanExecute = false;

            if (IsPins)
            {
                ClearPins();
            }
            else
            {
                // The view collection is filled only when it is still empty, so repeated toggles
                // reuse the same entries instead of adding duplicates.
                bool addPin = Pins.Count == 0 && trip.Pins.Count > 0;

                for (int i = 0; i < trip.Pins.Count; i++)
                {
                    if (addPin)
                    {
                        Pins.Add(trip.Pins[i]);
                    }

                    trip.Pins[i].Pin.Visibility = Visibility.Visible;
                }

                IsPins = true;
            }

            CommandsCanExecute = true;

            ResetProgressBar();
        }
        /// <summary>
        /// Toggles the user route: a shown route is removed, otherwise one route through all
        /// waypoints is requested and drawn.
        /// </summary>
        private async void DrawRoute()
        {
            Model.Trip trip = Trip;

            SetProgressBar(AppResources.Loading);

            CommandsCanExecute = false;

            if (IsRoute)
            {
                ClearRoute();
            }
            else
            {
                // Awaiting the short delay returns control to the dispatcher, so the progress bar
                // and disabled commands can render before the query is prepared.
                await Task.Delay(50);

                // All waypoints go into one query, unlike CalculateRoute, which queries pair by
                // pair.
                routeQuery.Waypoints = trip.Waypoints;

                IsRoute = true;

                try
                {
                    Route route = await routeQuery.GetRouteAsync();

                    var mapRoute = new MapRoute(route);

                    // Stored on the trip so ClearRoute can later remove exactly this route.
                    trip.MapRoute = mapRoute;

                    AddRoute(mapRoute);
                }
                catch (TaskCanceledException ex)
                {
                    Log.Write(ex);
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
            }

            CommandsCanExecute = true;

            ResetProgressBar();
        }

        /// <summary>
        /// Toggles waypoint markers the same way DrawPins toggles pins, additionally catching up
        /// with waypoints the view collection lacks.
        /// </summary>
        private void DrawWaypoints()
        {
            Model.Trip trip = Trip;

            SetProgressBar(AppResources.Loading);

            CommandsCanExecute = false;

            if (IsWaypoints)
            {
                ClearWaypoints();
            }
            else
            {
                int waypointsCount = trip.Waypoints.Count;

                // Like DrawPins, the collection is filled only on the first draw so later toggles
                // just change visibility.
                bool addWaypoint = Waypoints.Count == 0 && waypointsCount > 0;

                for (int i = 0; i < waypointsCount; i++)
                {
                    if (addWaypoint)
                    {
                        Waypoints.Add(trip.Waypoints[i]);
                    }

                    trip.Waypoints[i].Visibility = Visibility.Visible;
                }

                // Appends trip waypoints that are not yet in the view collection; the loop above
                // has already made every trip waypoint visible, these included.
                IList<Waypoint> missingWaypoints = trip.Waypoints.Except(Waypoints).ToList();
                for (int i = 0; i < missingWaypoints.Count; i++)
                {
                    Waypoints.Add(missingWaypoints[i]);
                }

                IsWaypoints = true;
            }

            CommandsCanExecute = true;

            ResetProgressBar();
        }

        private void EditTrip()
        {
            navigation.NavigateTo("/View/Trip/EditTripView.xaml", false);
        }

        /// <summary>
        /// Runs on the UI thread for each new fix of the displayed running trip and refreshes the
        /// marker, speed, map view and totals.
        /// </summary>
        private void ForegroundPosition(Waypoint waypoint, bool maxSpeedChange)
        {
            if (MeLocationMarker == Visibility.Collapsed)
            {
                MeLocationMarker = Visibility.Visible;
            }

            AddWaypoint(waypoint);

            MeLocation = waypoint;

            // A NaN speed is shown as 0.
            Speed = double.IsNaN(waypoint.Speed) ? 0 : waypoint.Speed;

            if (Settings.MapAutoCenter)
            {
                const double zoom = 15;

                // Keeps the user's zoom only between 12 and 18: at zoom 10 or 19 the view jumps to
                // 15, at 16 it stays 16.
                double zoomLevel = ZoomLevel < 12.0 || ZoomLevel > 18.0 ? zoom : ZoomLevel;

                // The map turns with the direction of travel only when auto-heading is on and the
                // fix has a course; otherwise the manual heading is kept.
                double course = Settings.MapAutoHeading && !double.IsNaN(waypoint.Course)
                    ? waypoint.Course
                    : Heading;

                MapSetView(waypoint, zoomLevel, course, MapAnimationKind.Linear);
            }

            CalculateConsumption();

            RaisePropertyChanged(() => AvgSpeed);
            RaisePropertyChanged(() => Distance);
            RaisePropertyChanged(() => DistanceFormat);

            // MaxSpeed is announced only when this fix raised the maximum, which PositionChanged
            // determines.
            if (maxSpeedChange)
            {
                RaisePropertyChanged(() => MaxSpeed);
            }
        }

        private void HeadingLeft()
        {
            // Left adds 2 and right subtracts 2, so repeated taps turn the map in steps of 2.
            Heading += MapParams.HeadingStep;
        }

        private void HeadingRight()
        {
            Heading -= MapParams.HeadingStep;
        }

        private void Init()
        {
            MeLocationMarker = Visibility.Collapsed;

            Waypoints = new ObservableCollection<Waypoint>();
            // Changes to the view collection re-query the draw and route commands, whose
            // predicates depend on waypoint counts.
            Waypoints.CollectionChanged += WaypointsCollectionChanged;

            Pins = new ObservableCollection<Waypoint>();
            Pins.CollectionChanged += PinsCollectionChanged;

            Directions = new ObservableCollection<RouteManeuver>();

            tripWriter = new TripWriter();

            ProgressText = string.Empty;

            // The pattern is "wpt" followed by three digits, matched case-insensitively anywhere
            // in the title.
            pinTitlePattern = new Regex("wpt[0-9]{3}", RegexOptions.IgnoreCase);

            carConsumption = new CarConsumption();
            fuelPriceConverter = new FuelPriceConverter();
            lengthConverter = new LengthConverter();
            speedConverter = new SpeedConverter();
        }

        /// <summary>
        /// Every command is created before CommandsCanExecute is set at the end, because its setter
        /// raises CanExecuteChanged on thirteen of them and would fail on a null command.
        /// </summary>
        private void InitCommands()
        {
            NavigatedFromCommand = new RelayCommand(NavigatedFrom);
            NavigatedToCommand = new RelayCommand(NavigatedTo);
            RemovedFromJournalCommand = new RelayCommand(RemovedFromJournal);

            StartCommand = new RelayCommand(Start, () => StartCanExecute);
            StopCommand = new RelayCommand(Stop, () => StopCanExecute);

            AddFavouriteCommand = new RelayCommand<Model.Trip>(AddFavourite, t => CommandsCanExecute);
            RemoveFavouriteCommand = new RelayCommand<Model.Trip>(RemoveFavourite, t => CommandsCanExecute);

            EditCommand = new RelayCommand(EditTrip, () => CommandsCanExecute);
            DeleteCommand = new RelayCommand<Model.Trip>(Delete, trip => DeleteCanExecute);
            UploadCommand = new RelayCommand(Upload, () => UploadCanExecute);

            ClearMapCommand = new RelayCommand(ClearMap, () => ClearMapCanExecute);

            DrawPinsCommand = new RelayCommand(DrawPins, () => DrawPinsCanExecute);
            DrawRoutesCommand = new RelayCommand(DrawRoute, () => DrawRoutesCanExecute);
            DrawWaypointsCommand = new RelayCommand(DrawWaypoints, () => DrawWaypointsCanExecute);
            CalculateRoutesCommand = new RelayCommand(CalculateRoute, () => CalculateRoutesCanExecute);

            MapFullScreenCommand = new RelayCommand(MapFullScreen);

            DownloadWaypointsCommand = new RelayCommand(DownloadWaypoints, () => DownloadWaypointsCanExecute);

            ZoomInCommand = new RelayCommand(ZoomIn, () => ZoomInCanExecute);
            ZoomOutCommand = new RelayCommand(ZoomOut, () => ZoomOutCanExecute);

            HeadingLeftCommand = new RelayCommand(HeadingLeft);
            HeadingRightCommand = new RelayCommand(HeadingRight);

            PitchDownCommand = new RelayCommand(PitchDown, () => PitchDownCanExecute);
            PitchUpCommand = new RelayCommand(PitchUp, () =>  PitchUpCanExecute);

            PinTapCommand = new RelayCommand<Waypoint>(PinTap, w => CommandsCanExecute);

            RemovePinCommand = new RelayCommand<Waypoint>(w => RemovePin(Trip, w), w => CommandsCanExecute);
            DeleteWaypointCommand = new RelayCommand<Waypoint>(DeleteWaypoint, w => CommandsCanExecute);
            DeleteWaypointsCommand = new RelayCommand<IList>(list => list.Cast<Waypoint>().ToList().ForEach(DeleteWaypoint), list => CommandsCanExecute);

            WaypointHoldCommand = new RelayCommand<Waypoint>(WaypointHold, w => CommandsCanExecute);
            WaypointTapCommand = new RelayCommand<Ellipse>(WaypointTap, w => CommandsCanExecute);

            CommandsCanExecute = true;
        }

        private void InitMap()
        {
            // One query object is shared by DrawRoute, CalculateRoute and InitNavigation; it
            // starts as a driving route minimising distance.
            routeQuery = new RouteQuery
            {
                RouteOptimization = RouteOptimization.MinimizeDistance,
                TravelMode = TravelMode.Driving,
            };

            MapCenter = new GeoCoordinate();
            // Starts at the lowest zoom, which also makes the zoom and pitch commands re-query
            // through the ZoomLevel setter.
            ZoomLevel = MapParams.MinZoomLevel;
        }

        /// <summary>
        /// Shows the trip's navigation route and its turn list, querying the route first if none is
        /// cached on the navigation object.
        /// </summary>
        private async void InitNavigation(Model.Navigation navigation)
        {
            SetProgressBar();

            CommandsCanExecute = false;

            // A route and turn list drawn on an earlier visit are removed before they are shown
            // again.
            ResetNavigation();

            Trip.Navigation = navigation;

            if (Trip.Navigation.Route == null)
            {
                try
                {
                    routeQuery.Waypoints = Trip.Navigation.Waypoints;
                    // The optimisation is written to the shared routeQuery and stays there for
                    // later DrawRoute and CalculateRoute queries.
                    routeQuery.RouteOptimization = Trip.Navigation.Optimization;

                    // Held in a local so the route is stored on the navigation object that started
                    // the query, even if Trip changes during the await.
                    Model.Navigation nav = Trip.Navigation;

                    Route route = await routeQuery.GetRouteAsync();

                    nav.Route = route;
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
            }

            // If the query failed, Route is still null and neither the route nor any directions
            // are shown.
            if (Trip.Navigation.Route != null)
            {
                navigationRoute = new MapRoute(Trip.Navigation.Route);

                AddRoute(navigationRoute, RouteViewKind.Default);

                foreach (RouteLeg leg in Trip.Navigation.Route.Legs)
                {
                    foreach (RouteManeuver maneuver in leg.Maneuvers)
                    {
                        // Stopover and resume entries are left out, so Directions lists only the
                        // turns between points.
                        if (maneuver.InstructionKind != RouteManeuverInstructionKind.Stopover &&
                            maneuver.InstructionKind != RouteManeuverInstructionKind.StopoverResume)
                        {
                            Directions.Add(maneuver);
                        }
                    }
                }
            }

            CommandsCanExecute = true;

            ResetProgressBar();
        }

        private async void InitPins()
        {
            Model.Trip trip = Trip;

            // Pins are loaded once per trip and then reused from trip.Pins.
            if (trip.Pins == null)
            {
                trip.Pins = await db.GetPinsAsync(Trip.Id);
            }


            // Re-queried after the load because DrawPinsCanExecute depends on trip.Pins being
            // present and non-empty.
            DrawPinsCommand.RaiseCanExecuteChanged();
        }

        private void InitTimer()
        {
            timer = new DispatcherTimer();
            // Half a second keeps the shown elapsed time within a second of the stopwatch.
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += TimerTick;

            stopwatch = new Stopwatch();
        }

        private async void InitWaypoints()
        {
            Model.Trip trip = Trip;

            // Waypoints are loaded once per trip; the last one becomes LastWaypoint so distance
            // keeps accumulating from it.
            if (trip.Waypoints == null)
            {
                trip.Waypoints = await db.GetWaypointsAsync(Trip.Id);

                if (trip.Waypoints.Count > 0)
                {
                    trip.LastWaypoint = trip.Waypoints.Last();
                }
            }

            // Only a trip that is still recording gets the location marker at its last point,
            // keeping the current zoom.
            if (trip.LastWaypoint != null && trip.IsRunning)
            {
                MeLocation = trip.LastWaypoint;
                MeLocationMarker = Visibility.Visible;

                MapSetView(Trip.LastWaypoint, ZoomLevel);
            }
        }

        private void MapFullScreen()
        {
            // Toggles the full-screen flag kept by the base class.
            IsFullscreen = !IsFullscreen;
        }

        private void MapSetView(GeoCoordinate waypoint, double zoom = 14, double heading = 0,
            MapAnimationKind animation = MapAnimationKind.Default)
        {
            // The view state is packed into a MapCenter message on the "MapCenter" token for the
            // listener that moves the map.
            var center = new Maps.MapCenter();
            center.course = heading;
            center.coordinate = waypoint;
            center.zoom = zoom;
            center.animation = animation;

            Messenger.Default.Send(center, "MapCenter");
        }

        /// <summary>
        /// On leaving the page, a running route query is cancelled and pending changes are written.
        /// </summary>
        private void NavigatedFrom()
        {
            ClearSelectedPoint();

            try
            {
                if (routeQuery.IsBusy)
                {
                    // Cancelling makes an awaiting DrawRoute, CalculateRoute or InitNavigation
                    // fail with an exception that those methods log.
                    routeQuery.CancelAsync();
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }

            try
            {
                // Commits waypoints queued by PositionChanged and SaveCurrentLocationAsync while
                // the page was shown.
                db.SubmitChanges(ConflictMode.ContinueOnConflict);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        private void NavigatedTo()
        {
            // These are async void and not awaited, so CalculateConsumption below can run before
            // the waypoint and pin loads finish; it only needs the trip's stored distance.
            InitWaypoints();
            InitPins();

            CalculateConsumption();

            if (Trip.Navigation != null)
            {
                InitNavigation(Trip.Navigation);
            }
        }

        private void PinsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // DrawPinsCanExecute counts trip.Pins, so any change to the view's pin list re-queries
            // the command.
            DrawPinsCommand.RaiseCanExecuteChanged();
        }

        private void PinTap(Waypoint waypoint)
        {
            // Zooms in to at least 14: from 10 the view goes to 14, from 16 it stays 16.
            double zoomLevel = ZoomLevel > 14 ? ZoomLevel : 14;

            MapSetView(waypoint, zoomLevel, Heading, MapAnimationKind.Linear);
        }

        private void PitchDown()
        {
            // Steps of 2.5 clamped at 75: from 73.5 the next step gives 75, not 76.
            double newPitch = Pitch + MapParams.PitchStep;
            Pitch = newPitch > MapParams.MaxPitch ? MapParams.MaxPitch : newPitch;
        }

        private void PitchUp()
        {
            // From 1.5 a step would give -1, so the pitch is clamped to 0.
            double newPitch = Pitch - MapParams.PitchStep;
            Pitch = newPitch < MapParams.MinPitch ? MapParams.MinPitch : newPitch;
        }

        /// <summary>
        /// Geolocator events can arrive off the UI thread, so model updates happen here and display
        /// updates are passed to the dispatcher.
        /// </summary>
        private void PositionChanged(Geolocator sender, PositionChangedEventArgs e)
        {
            GeoCoordinate coordinate = e.Position.Coordinate.ToGeoCoordinate();
            
            bool maxSpeedChange = false;

            Waypoint waypoint = CreateWaypoint(coordinate, RunningTrip);

            try
            {
                // The insert is only queued; SubmitChanges in StopTripAsync, NavigatedFrom or
                // Update writes it.
                db.Waypoints.InsertOnSubmit(waypoint);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }

            RunningTrip.LastWaypoint = waypoint;
            RunningTrip.Waypoints.Add(waypoint);

            // The comparison is against RunningTrip's stored maximum, and only a new maximum is
            // announced to the UI.
            if (RunningTrip.MaxSpeed < waypoint.Speed)
            {
                maxSpeedChange = true;
                RunningTrip.MaxSpeed = waypoint.Speed;
            }

            RunningTrip.AvgSpeed = CalculateAvgSpeed(waypoint);

            // The screen is updated only while the selected trip is running; recording continues
            // for RunningTrip either way.
            if (Trip != null && Trip.IsRunning)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() => ForegroundPosition(waypoint, maxSpeedChange));
            }
        }

        private void RegisterMessenger()
        {
            // Trip edits arrive as a Trip on the "Update" token and are copied onto the selected
            // trip.
            Messenger.Default.Register<Model.Trip>(this, "Update", Update);
            Messenger.Default.Register<Waypoint>(this, "Delete", DeleteWaypoint);
            // Registered without a token, so every Pin sent on the default channel is applied to
            // SelectedWaypoint.
            Messenger.Default.Register<Model.Pin>(this, ChangePin);
            Messenger.Default.Register<NotificationMessage<Model.SkyDrive.File>>(this,
                f =>
                {
                    // Files and folders picked in the SkyDrive views are handled only when the
                    // message targets this view model's type.
                    if (f.Target == GetType())
                    {
                        DownloadWaypoints(f.Content);
                    }
                }
            );
            Messenger.Default.Register<NotificationMessage<Folder>>(this,
                f =>
                {
                    if (f.Target == GetType())
                    {
                        Upload(f.Content);
                    }
                }
            );
            Messenger.Default.Register<SkyDriveMessage>(this, "Callback",
                m =>
                {
                    // Answers only a request started here, then clears both fields so one request
                    // gets one callback.
                    if (procedure.HasValue && fileFormat.HasValue)
                    {
                        m.Callback(GetType(), procedure, fileFormat);

                        procedure = null;
                        fileFormat = null;
                    }
                });
            Messenger.Default.Register<PropertyChangedMessage<double>>(this, msg =>
            {
                // A change of the car's consumption is only re-announced; the string is rebuilt on
                // the next read.
                if (Trip != null && msg.PropertyName == "CarConsumption")
                {
                    RaisePropertyChanged(() => CarConsumption);
                }

            });
            Messenger.Default.Register<NotificationMessage<Model.Car>>(this, msg =>
            {
                // An edited car name matters only while a trip records, because only then does the
                // tile show it.
                if (msg.Notification == "Edit" && RunningTrip != null)
                {
                    SetTile(RunningTrip.Title, msg.Content.Name);
                }
            });
            Messenger.Default.Register<bool>(this, "LocationServices", state =>
            {
                // Turning location services off while recording stops the trip.
                if (!state && RunningTrip != null)
                {
                    DisableGeolocator();
                }
            });
            Messenger.Default.Register<EventArgs>(this, "Exit", e =>
            {
                Cleanup();
            });
        }

        /// <summary>
        /// When the page leaves the back stack, view state is reset and any pending transfer or
        /// location fetch is cancelled.
        /// </summary>
        private void RemovedFromJournal()
        {
            CommandsCanExecute = true;
            IsFullscreen = false;
            PivotSelectedIndex = 0;
            MeLocationMarker = Visibility.Collapsed;
            Heading = 0;
            Pitch = 0;

            ResetNavigation();

            // The collections are emptied, not just hidden, because the next visit may show
            // another trip.
            ClearMap(true);

            if (cts != null)
            {
                cts.Cancel();
                cts = null;

                if (RunningTrip != null)
                {
                    // A trip already marked as not running is dropped from RunningTrip at once
                    // rather than waiting for StopTripAsync to finish.
                    if (!RunningTrip.IsRunning)
                    {
                        RunningTrip = null;
                    }
                }

                ResetProgressBar();
            }
        }

        private void RemoveFavourite(Model.Trip trip)
        {
            // Mirrors AddFavourite with the RemoveFavourite notification.
            trip.Favourite = false;

            Messenger.Default.Send(new NotificationMessage<Model.Trip>(trip, "RemoveFavourite"));
        }

        private void RemovePin(Model.Trip trip, Waypoint waypoint)
        {
            // The none pin replaces the old one and the waypoint leaves both pin lists, the
            // reverse of AddPin.
            waypoint.Pin = db.NonePin;

            Pins.Remove(waypoint);
            trip.Pins.Remove(waypoint);
        }

        private void RemoveRoute(MapRoute mapRoute)
        {
            // The map listener removes the route; this view model keeps no map reference.
            Messenger.Default.Send(new NotificationMessage<MapRoute>(mapRoute, "Remove"));
        }

        private void ResetNavigation()
        {
            // The navigation route is removed from the map only if one was drawn, and the turn
            // list is always emptied.
            if (navigationRoute != null)
            {
                RemoveRoute(navigationRoute);

                navigationRoute = null;
            }

            Directions.Clear();
        }

        /// <summary>
        /// Requires iconicTile to exist, which SetTile creates; the title is kept and only the trip
        /// and car lines are blanked.
        /// </summary>
        private void ResetTile()
        {
            iconicTile.WideContent1 = "";
            iconicTile.WideContent2 = "";

            UpdateTile();
        }

        /// <summary>
        /// Gets one fresh fix, turns it into a waypoint of the given trip, optionally pins it,
        /// shows it and queues it for storage.
        /// </summary>
        private async Task SaveCurrentLocationAsync(Model.Trip trip, Model.Pin pin = null)
        {
            try
            {
                // Stored in cts so RemovedFromJournal can cancel the wait for a fix.
                cts = new CancellationTokenSource();
                CancellationToken ct = cts.Token;

                // A maximum age of zero rejects cached positions, and the call gives up after 10
                // seconds.
                Geoposition position = await App.Geolocator.GetGeopositionAsync(
                    TimeSpan.FromSeconds(0),
                    TimeSpan.FromSeconds(10)).AsTask(ct);

                // Without a position no waypoint is created, so a start or finish pin is not set
                // either.
                if (position == null)
                {
                    return;
                }

                // calculate distance

                GeoCoordinate coordinate = position.Coordinate.ToGeoCoordinate();

                Waypoint waypoint = CreateWaypoint(coordinate, trip);

                // Start passes the start pin for a trip without waypoints and StopTripAsync passes
                // the finish pin.
                if (pin != null)
                {
                    AddPin(trip, waypoint, pin);
                }

                trip.Waypoints.Add(waypoint);
                trip.LastWaypoint = waypoint;

                // Called directly because the await above resumes on the caller's context, which
                // for Start and Stop is the UI thread.
                ForegroundPosition(waypoint, false);

                db.Waypoints.InsertOnSubmit(waypoint);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            finally
            {
                cts = null;
            }
        }

        private void SetTile(string tripTitle, string carName)
        {
            // The tile data is created on first use and kept, so later calls and ResetTile change
            // the same object.
            if (iconicTile == null)
            {
                iconicTile = new IconicTileData();
            }

            iconicTile.Title = AppResources.ApplicationTitle;
            iconicTile.WideContent1 = tripTitle;
            iconicTile.WideContent2 = carName;

            UpdateTile();
        }

        private void ShowInfoMessage(Waypoint first, Waypoint second)
        {
            // Waypoint distances and times are cumulative, so their differences give the stretch
            // between the two taps: 3200 m and 500 m give 2700 m before unit conversion, and 420 s
            // and 60 s give 360 s.
            double distance = lengthConverter.ConvertFromMetric(Math.Abs(first.Distance - second.Distance), Settings.Unit);
            double time = Math.Abs(first.ElapsedSeconds - second.ElapsedSeconds);

            var info = new StringBuilder();
            info.AppendFormat("{0}: {1:N1} {2}{3}", AppResources.Distance, distance, lengthConverter.GetUnitName(Settings.Unit), Environment.NewLine);
            info.AppendFormat("{0}: {1}", AppResources.Time, TimeHelper.Format(time));

            DialogMessage(AppResources.Trip, info.ToString());
        }

        /// <summary>
        /// Begins recording the selected trip after checking that positioning is available, then
        /// takes a first fix.
        /// </summary>
        private async void Start()
        {
            SetProgressBar();

            CommandsCanExecute = false;

            // The device-level check comes first, then the app's own setting; either failure
            // restores the busy state and returns before anything is changed.
            if (App.Geolocator.LocationStatus == PositionStatus.Disabled)
            {
                DialogMessage(AppResources.Location, AppResources.PositionDisabled);

                CommandsCanExecute = true;
                ResetProgressBar();
                return;
            }

            if (!Settings.LocationServices)
            {
                DialogMessage(AppResources.Location, AppResources.LocationServicesDisabled);

                CommandsCanExecute = true;
                ResetProgressBar();
                return;
            }

            Model.Pin startPin = null;

            RunningTrip = Trip;
            RunningTrip.IsRunning = true;

            // The timer starts before the first fix so CreateWaypoint stamps it with stored plus
            // session time.
            TimerStart();

            if (RunningTrip.Waypoints.Count > 0)
            {
                RunningTrip.LastWaypoint = RunningTrip.Waypoints.Last();

                // A trip resumed after a stop loses its finish pin, so the pin stays only on the
                // real end point.
                if (RunningTrip.LastWaypoint.Pin == db.FinishPin)
                {
                    RemovePin(RunningTrip, RunningTrip.LastWaypoint);
                }
            }
            else
            {
                // Only a trip without waypoints gets a start pin.
                startPin = db.StartPin;
            }

            SetTile(RunningTrip.Title, RunningTrip.Car.Name);

            // Subscribing before the first fix is awaited means position events can arrive while
            // SaveCurrentLocationAsync is still waiting.
            App.Geolocator.PositionChanged += PositionChanged;

            await SaveCurrentLocationAsync(RunningTrip, startPin);

            CommandsCanExecute = true;

            ResetProgressBar();
        }

        private async void Stop()
        {
            SetProgressBar();

            CommandsCanExecute = false;

            await StopTripAsync();

            CommandsCanExecute = true;

            ResetProgressBar();
        }

        /// <summary>
        /// Stops recording and optionally records a final fix with the finish pin, then commits
        /// queued changes; the order of the steps below matters.
        /// </summary>
        private async Task StopTripAsync(bool getLocation = true)
        {
            var trip = RunningTrip;

            // Unsubscribing first stops further waypoints from being appended while the trip is
            // being closed.
            App.Geolocator.PositionChanged -= PositionChanged;

			TimerStop();

            trip.IsRunning = false;
            // Adds this session's rounded seconds to the stored total: 125.4 s adds 125.
            trip.ElapsedSeconds += Math.Round(stopwatch.Elapsed.TotalSeconds, 0);

            MeLocationMarker = Visibility.Collapsed;

            if (Trip != null)
            {
                Speed = 0;
            }

            ResetTile();

            if (getLocation)
            {
                await SaveCurrentLocationAsync(trip, db.FinishPin);
            }

            // Cleared only after the final fix, because CreateWaypoint reads RunningTrip to extend
            // the distance.
            RunningTrip = null;

            try
            {
                db.SubmitChanges(ConflictMode.ContinueOnConflict);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        private void TimerStart()
        {
            // Read from Trip, which Start has just made the running trip.
            stopwatchElapsedTime = TimeSpan.FromSeconds(Trip.ElapsedSeconds);

            timer.Start();

            // Reset then Start makes the stopwatch count from zero for this session.
            stopwatch.Reset();
            stopwatch.Start();
        }

        private void TimerStop()
        {
            timer.Stop();

            stopwatch.Stop();
        }

        private void TimerTick(object sender, EventArgs e)
		{
            // The tick only announces ElapsedTime, and only while the selected trip records.
            if(Trip != null && Trip.IsRunning)
            {
                RaisePropertyChanged(() => ElapsedTime);
            }
        }

        /// <summary>
        /// Copies the editable fields of an edited trip onto the selected trip and writes the
        /// change.
        /// </summary>
        private void Update(Model.Trip trip)
        {
            Trip.Title = trip.Title;
            Trip.FuelPrice = trip.FuelPrice;
            Trip.Icon = trip.Icon;
            Trip.Type = trip.Type;
            Trip.Car = trip.Car;

            // Navigation removed by the edit also removes its drawn route and turn list.
            if (Trip.Navigation != null && trip.Navigation == null)
            {
                ResetNavigation();
            }

            Trip.Navigation = trip.Navigation;

            RaisePropertyChanged(() => CarConsumption);
            RaisePropertyChanged(() => FuelPrice);

            if (RunningTrip != null)
            {
                // The tile shows the recording trip, so a changed title or car is reflected there.
                SetTile(RunningTrip.Title, RunningTrip.Car.Name);
            }

            try
            {
                db.SubmitChanges(ConflictMode.ContinueOnConflict);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        private void UpdateTile()
        {
            // The first active tile is the app's primary tile; with none pinned, nothing is
            // updated.
            var shellTile = ShellTile.ActiveTiles.FirstOrDefault();

            if(shellTile != null)
            {
                shellTile.Update(iconicTile);
            }
        }

        private void Upload()
        {
            if (!SignIn())
            {
                return;
            }

            // Uploads always use the XML trip format for the request; the GPS track format comes
            // from settings in Upload(folder).
            Messenger.Default.Send(new SkyDriveMessage(GetType(), Procedure.Save, FileFormat.Xml));

            procedure = Common.Procedure.Save;
            fileFormat = FileFormat.Xml;

            // The query string asks the folder view to offer a save action.
            navigation.NavigateTo("/View/SkyDrive/FoldersView.xaml?saveButton=true", false);
        }

        /// <summary>
        /// Writes the selected trip as XML and its waypoints as GPX or KML to isolated storage,
        /// then uploads both files to the picked folder one after the other.
        /// </summary>
        private async void Upload(Folder folder)
        {
            var trip = Trip;

            SetProgressBar(AppResources.Uploading);

            CommandsCanExecute = false;

            cts = new CancellationTokenSource();

            var progress = new Progress<LiveOperationProgress>(
                (p => { }));

            GpsWriter gpsWriter = null;

            switch (Settings.GpsFileFormat)
            {
                case FileFormat.Gpx:
                    gpsWriter = new GpxWriter();
                    break;
                case FileFormat.Kml:
                    gpsWriter = new KmlWriter();
                    break;
            }

            // "{id}" in the configured names is replaced by the trip id: with a name of trip_{id}
            // and id 7 the file is trip_7.xml, and a GPS name track_{id} in GPX gives track_7.gpx.
            string tripFileName = string.Format("{0}.xml", Settings.TripFileName).Replace("{id}", "" + trip.Id);
            string gpsFileName = string.Format("{0}.{1}", Settings.GpsFileName, Settings.GpsFileFormat.ToString().ToLower()).Replace("{id}", "" + trip.Id);

            try
            {
                // FileMode.Create overwrites an earlier local copy with the same name.
                using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
                using (IsolatedStorageFileStream stream = storage.OpenFile(tripFileName, FileMode.Create, FileAccess.ReadWrite))
                {
                    tripWriter.Write(stream, trip, Settings.Unit);

                    // reset position for IsolatedStorageFileStream before upload
                    stream.Position = 0;

                    await SkyDrive.UploadFileAsync(folder.Id, tripFileName, stream, cts.Token, progress);
                }

                using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
                using (IsolatedStorageFileStream stream = storage.OpenFile(gpsFileName, FileMode.Create, FileAccess.ReadWrite))
                {
                    // The second file is written only after the first upload finished, and a
                    // failure in the first skips it.
                    gpsWriter.Write(stream, trip.Waypoints, Settings.Unit);

                    // reset position for IsolatedStorageFileStream before upload
                    stream.Position = 0;

                    await SkyDrive.UploadFileAsync(folder.Id, gpsFileName, stream, cts.Token, progress);
                }
            }
            catch (XmlException ex)
            {
                Log.Write(ex);
            }
            catch (LiveConnectException ex)
            {
                Log.Write(ex);

                DialogMessage(AppResources.SkyDrive, AppResources.NoInternet);
            }
            catch (TaskCanceledException ex)
            {
                Log.Write(ex);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            finally
            {
                cts = null;
            }

            CommandsCanExecute = true;

            ResetProgressBar();
        }

        private void WaypointHold(Waypoint waypoint)
        {
            // Remembered so the Pin chosen on the waypoint page can be applied by ChangePin.
            SelectedWaypoint = waypoint;

            navigation.NavigateTo("/View/WaypointView.xaml", false);
        }

        private void WaypointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The waypoint count changed, so the draw and route commands re-check their minimum
            // counts.
            DrawWaypointsCommand.RaiseCanExecuteChanged();
            DrawRoutesCommand.RaiseCanExecuteChanged();
            CalculateRoutesCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Two taps on different ellipses show the distance and time between their waypoints;
        /// tapping the first one again cancels the selection.
        /// </summary>
        private async void WaypointTap(Ellipse point)
        {
            if (selectedPoint == null)
            {
                selectedPoint = point;

                selectedPoint.Fill = selectedPoint.Fill.InvertColor();
            }
            else if (selectedPoint == point)
            {
                ClearSelectedPoint();
            }
            else
            {
                point.Fill = point.Fill.InvertColor();

                // Awaiting the delay lets the second highlight render before the modal message
                // appears.
                await Task.Delay(50);

                // Each ellipse carries its waypoint in Tag.
                ShowInfoMessage((Waypoint)selectedPoint.Tag, (Waypoint)point.Tag);

                point.Fill = point.Fill.InvertColor();

                ClearSelectedPoint();
            }
        }

        private void ZoomIn()
        {
            // Steps of 0.15 clamped at 20: from 19.9 the next step gives 20, not 20.05.
            double newZoom = ZoomLevel + MapParams.ZoomStep;
            ZoomLevel = newZoom > MapParams.MaxZoomLevel ? MapParams.MaxZoomLevel : newZoom;
        }

        private void ZoomOut()
        {
            // From 1.1 a step would give 0.95, so the zoom is clamped to 1.
            double newZoom = ZoomLevel - MapParams.ZoomStep;
            ZoomLevel = newZoom < MapParams.MinZoomLevel ? MapParams.MinZoomLevel : newZoom;
        }
    }
}
