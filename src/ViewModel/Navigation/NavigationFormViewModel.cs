/*
 * Backs a trip-planning page. It keeps an ordered list of route waypoints in which a set start
 * sits first and a set destination last, with map-hold stops in between, plus a parallel list of
 * labelled start and finish pins. Start and destination come from text geocoding, from the device
 * position, or from reverse geocoding the list's ends, and the FromLocation and ToLocation setters
 * are the only places here that add or remove those end entries. CalculateRoute passes the list to
 * a driving RouteQuery and fills distance, time and directions, and the map view is driven through
 * Messenger messages on the "MapRoute" and "MapCenter" tokens. Long operations switch
 * CommandsCanExecute off and back on to gate the other commands, and derived classes supply
 * Navigation and Save.
 */
using Microsoft.Phone.Maps.Controls;
using Microsoft.Phone.Maps.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Device.Location;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Shapes;
using Windows.Devices.Geolocation;
using CarTracking.Services;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using CarTracking.Maps;
using CarTracking.Logs;
using CarTracking.Resources;
using CarTracking.Common;
using CarTracking.Model;
using CarTracking.Extensions;

namespace CarTracking.ViewModel.Navigation
{
    /// <summary>
    /// Abstract ViewModel, defining base behaviour, for driving navigation forms
    /// </summary>
    public abstract class NavigationFormViewModel : ViewModel.ViewModelBaseEx
    {
        #region fields

        /// <summary>
        /// Gate read by most command predicates; each long operation sets it false while it runs
        /// and true when it ends.
        /// </summary>
        bool _commandsCanExecute;
        /// <summary>
        /// Route length in meters as the route reports it; it is converted to the user's unit only
        /// when read through Distance.
        /// </summary>
        double _distance;
        TimeSpan _estimatedTime;
        MapLocation _fromLocation;
        string _from;
        MapRoute _mapRoute;
        int _pivotIndex;
        MapLocation _toLocation;
        string _to;
        ObservableCollection<NavigationWaypoint> _waypoints;
        double _zoomLevel;
        /// <summary>
        /// Non-null only while MeLocation waits for a position, so that CancelTask can abort that
        /// wait.
        /// </summary>
        CancellationTokenSource cts;
        /// <summary>
        /// One query instance is reused for every text search; its IsBusy flag feeds the search
        /// command predicates.
        /// </summary>
        GeocodeQuery geocode;
        Units.LengthConverter lengthConverter;
        /// <summary>
        /// One instance is reused for every reverse lookup, so lookups must run one at a time; its
        /// IsBusy flag feeds GetRouteCanExecute.
        /// </summary>
        ReverseGeocodeQuery reverseGeocode;
        RouteQuery routeQuery;
        /// <summary>
        /// Records which end a multi-result search is choosing; SetLocation reads it when the
        /// locations page replies.
        /// </summary>
        Search search;
        /// <summary>
        /// Waypoints the user has tapped to mark for removal; RemoveWaypoints consumes and empties
        /// it.
        /// </summary>
        IList<NavigationWaypoint> tempWaypoints;

        #endregion fields

        #region abstract-methods

        /// <summary>
        /// Runs from SaveCommand, which is enabled only while a computed route exists.
        /// </summary>
        protected abstract void Save();

        #endregion abstract-methods

        #region constructors(1)

        public NavigationFormViewModel(
            INavigationService navigationService,
            DatabaseService dbService,
            SettingsService settingsService)
        {
            navigation = navigationService;
            db = dbService;
            Settings = settingsService;
            // Order matters: InitCommands must run before InitMap, because InitMap sets ZoomLevel
            // and that setter raises CanExecuteChanged on the zoom commands. The command
            // predicates also read the queries and collections that InitMap creates, and messages
            // are registered only after all of this state exists.
            Init();
            InitCommands();
            InitMap();
            InitOptimization();
            RegisterMessenger();
        }

        #endregion constructors

        #region properties

        public MapColorMode ColorMode
        {
            get
            {
                // A false setting gives the light map and a true setting gives the dark map.
                if (!Settings.MapColorMode)
                {
                    return MapColorMode.Light;
                }
                return MapColorMode.Dark;
            }
        }

        public bool CommandsCanExecute
        {
            get { return _commandsCanExecute; }
            protected set
            {
                // Set returns false when the value is unchanged, so nothing is raised then;
                // otherwise the listed commands re-query their predicates, which read this flag.
                if (Set(() => CommandsCanExecute, ref _commandsCanExecute, value))
                {
                    MeLocationCommand.RaiseCanExecuteChanged();
                    CalculateRouteCommand.RaiseCanExecuteChanged();
                    RemoveWaypointsCommand.RaiseCanExecuteChanged();
                    SearchFromCommand.RaiseCanExecuteChanged();
                    SearchToCommand.RaiseCanExecuteChanged();
                    SwitchCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public ObservableCollection<RouteManeuver> Directions { get; private set; }

        /// <summary>
        /// The field keeps meters, and the getter converts on every read using the current
        /// Settings.Unit.
        /// </summary>
        public double Distance
        {
            get { return lengthConverter.ConvertFromMetric(_distance, Settings.Unit); }
            protected set
            {
                if (Set(() => Distance, ref _distance, value))
                {
                    RaisePropertyChanged(() => DistanceFormat);
                }
            }
        }

        public string DistanceFormat
        {
            // Example: a converted distance of 12.345 is shown as "12.3" followed by the unit
            // name; N1 also applies the culture's grouping.
            get { return String.Format("{0:N1} {1}", Distance, lengthConverter.GetUnitName(Settings.Unit)); }
        }

        public TimeSpan EstimatedTime
        {
            get { return _estimatedTime; }
            set
            {
                if (Set(() => EstimatedTime, ref _estimatedTime, value))
                {
                    RaisePropertyChanged(() => EstimatedTimeFormat);
                }
            }
        }

        public string EstimatedTimeFormat
        {
            // The formatter receives total seconds, including any fraction.
            get { return TimeHelper.Format(EstimatedTime.TotalSeconds); }
        }

        public string From
        {
            get { return _from; }
            set
            {
                if (Set(() => From, ref _from, value))
                {
                    SearchFromCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// The setter keeps the start entries in place. Removing an existing start drops index 0
        /// from both Pins and Waypoints, and a new start is inserted at index 0 of both, with only
        /// its city shown in the text box. Example: replacing S with S2 in [S, a, T] gives [a, T]
        /// and then [S2, a, T].
        /// </summary>
        public MapLocation FromLocation
        {
            get { return _fromLocation; }
            protected set
            {
                if (_fromLocation != null)
                {
                    Pins.RemoveAt(0);
                    Waypoints.RemoveAt(0);
                }
                if (value != null)
                {
                    From = value.Information.Address.City;
                    AddPin(AddWaypoint(value.GeoCoordinate, 0), AppResources.Start, 0);
                }
                else
                {
                    From = String.Empty;
                }
                _fromLocation = value;
                SwitchCommand.RaiseCanExecuteChanged();
            }
        }

        public bool FromSearchCanExecute
        {
            // Searching needs non-blank text, an idle geocode query and the command gate open.
            get { return !String.IsNullOrWhiteSpace(From) && !geocode.IsBusy && CommandsCanExecute; }
        }

        public GeoCoordinate GeoCoordinate { get; set; }

        public bool GetRouteCanExecute
        {
            // A route needs at least two waypoints. The reverse geocoder must also be idle,
            // because CalculateRoute reuses it for both ends.
            get { return Waypoints.Count > 1 && !reverseGeocode.IsBusy && CommandsCanExecute; }
        }

        public RelayCommand CalculateRouteCommand { get; private set; }

        public RelayCommand LoadedCommand { get; private set; }

        public IList<MapLocation> Locations { get; private set; }

        public RelayCommand MapFullScreenCommand { get; private set; }

        public RelayCommand<GeoCoordinate> MapHoldCommand { get; private set; }

        MapRoute MapRoute
        {
            get { return _mapRoute; }
            set
            {
                // Saving depends on a route existing, so SaveCommand is re-evaluated whenever the
                // route changes.
                if (Set(() => MapRoute, ref _mapRoute, value))
                {
                    SaveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public RelayCommand MeLocationCommand { get; private set; }

        public CarTracking.Model.Navigation Navigation { get; protected set; }

        public RelayCommand NavigatedFromCommand { get; set; }

        public RelayCommand NavigatedToCommand { get; set; }

        public ObservableCollection<RouteOptimization> Optimizations { get; private set; }

        public ObservableCollection<NavigationWaypoint> Pins { get; private set; }

        public RelayCommand<NavigationWaypoint> PinTapCommand { get; private set; }

        public int PivotIndex
        {
            get { return _pivotIndex; }
            set { Set(() => PivotIndex, ref _pivotIndex, value); }
        }

        public RelayCommand RemovedFromJournalCommand { get; set; }

        public bool RemoveWaypointsCanExecute
        {
            // Enabled once at least one waypoint has been tapped for removal.
            get { return tempWaypoints.Count > 0; }
        }

        public RelayCommand RemoveWaypointsCommand { get; private set; }

        public bool SaveCanExecute
        {
            get { return MapRoute != null; }
        }

        public RelayCommand SaveCommand { get; private set; }

        public RelayCommand<string> SearchFromCommand { get; private set; }

        public RelayCommand<string> SearchToCommand { get; private set; }

        public RouteOptimization SelectedOptimization
        {
            get { return Navigation.Optimization; }
            set
            {
                // The value is stored on Navigation, where CalculateRoute reads it for the next
                // query.
                if (value == Navigation.Optimization) return;
                Navigation.Optimization = value;
            }
        }

        public bool SwitchCanExecute
        {
            // Swapping needs both ends set as well as the command gate open.
            get { return FromLocation != null && ToLocation != null && CommandsCanExecute; }
        }

        public RelayCommand SwitchCommand { get; private set; }

        public string To
        {
            get { return _to; }
            set
            {
                if (Set(() => To, ref _to, value))
                {
                    SearchToCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public MapLocation ToLocation
        {
            get { return _toLocation; }
            protected set
            {
                // This mirrors FromLocation for the last slot. The old destination leaves the end
                // of both lists, and the new one is appended (inserting at Waypoints.Count
                // appends, and AddPin with -1 appends), so later stops are inserted before it.
                if (_toLocation != null)
                {
                    Pins.RemoveAt(Pins.Count - 1);
                    Waypoints.RemoveAt(Waypoints.Count - 1);
                }
                if (value != null)
                {
                    To = value.Information.Address.City;
                    AddPin(AddWaypoint(value.GeoCoordinate, Waypoints.Count), AppResources.Finish, -1);
                }
                else
                {
                    To = String.Empty;
                }
                _toLocation = value;
                SwitchCommand.RaiseCanExecuteChanged();
            }
        }

        public bool ToSearchCanExecute
        {
            get { return !String.IsNullOrWhiteSpace(To) && !geocode.IsBusy && CommandsCanExecute; }
        }

        public ObservableCollection<NavigationWaypoint> Waypoints
        {
            get { return _waypoints; }
            protected set { Set(() => Waypoints, ref _waypoints, value); }
        }

        public RelayCommand<Ellipse> WaypointTapCommand { get; private set; }

        public RelayCommand ZoomInCommand { get; private set; }

        public bool ZoomInCommandCanExecute
        {
            // Zoom-in is allowed only below 20, the upper bound ZoomIn clamps to.
            get { return ZoomLevel < MapParams.MaxZoomLevel; }
        }

        public double ZoomLevel
        {
            get { return _zoomLevel; }
            set
            {
                if (Set(() => ZoomLevel, ref _zoomLevel, value))
                {
                    ZoomInCommand.RaiseCanExecuteChanged();
                    ZoomOutCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public RelayCommand ZoomOutCommand { get; private set; }

        public bool ZoomOutCommandCanExecute
        {
            // Zoom-out is allowed only above 1, the lower bound ZoomOut clamps to.
            get { return ZoomLevel > MapParams.MinZoomLevel; }
        }

        #endregion properties

        #region private-methods

        /// <summary>
        /// Add route to map
        /// </summary>
        /// <param name="route"></param>
        void AddMapRoute(Route route)
        {
            // The instance is kept in MapRoute so that RemoveMapRoute can later ask the view to
            // take off this same object; the view adds it on receiving the "Add" notification.
            MapRoute = new MapRoute(route);
            MapRoute.Color = phoneAccentBrush.Color;
            Messenger.Default.Send(new NotificationMessage<MapRoute>(MapRoute, "Add"), "MapRoute");
        }

        /// <summary>
        /// Add Map Waypoint at the end of the list or at <paramref name="position"/>
        /// </summary>
        /// <param name="coordinate"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        protected NavigationWaypoint AddWaypoint(GeoCoordinate coordinate, int position = -1)
        {
            // Builds a new NavigationWaypoint from the coordinate's latitude and longitude and
            // delegates to the overload below.
            return AddWaypoint(new NavigationWaypoint(coordinate.Latitude, coordinate.Longitude), position);
        }

        protected NavigationWaypoint AddWaypoint(NavigationWaypoint waypoint, int position = -1)
        {
            // Every waypoint is tied to the current Navigation before it is inserted.
            waypoint.Navigation = Navigation;
            if (position >= 0)
            {
                Waypoints.Insert(position, waypoint);
            }
            else
            {
                // With no explicit position, a new stop goes just before a set destination so the
                // destination stays last. For example, b added to [S, a, T] gives [S, a, b, T];
                // with no destination it is appended.
                if (ToLocation != null)
                {
                    Waypoints.Insert(Waypoints.Count - 1, waypoint);
                }
                else
                {
                    Waypoints.Add(waypoint);
                }
            }
            return waypoint;
        }

        /// <summary>
        /// Add map Pushpin on Pins collection
        /// </summary>
        /// <param name="waypoint"></param>
        /// <param name="pin"></param>
        protected void AddPin(NavigationWaypoint waypoint, string pin, int position = -1)
        {
            // The label becomes the pin text. A position of -1 appends, and any other value
            // inserts at that index.
            waypoint.Pin = pin;
            if (position == -1)
            {
                Pins.Add(waypoint);
            }
            else
            {
                Pins.Insert(position, waypoint);
            }
        }

        /// <summary>
        /// RelayCommand execute void
        /// Calculates the route through the waypoints
        /// </summary>
        async void CalculateRoute()
        {
            SetProgressBar(AppResources.Calculating, true);
            CommandsCanExecute = false;

            // Clears the previous results so directions from an earlier route do not pile up.
            ClearRoute();

            // Add waypoints
            MapLocation waypointFrom = await GetMapLocationAsync(Waypoints.First());
            MapLocation waypointTo = await GetMapLocationAsync(Waypoints.Last());
            // An end that is not set is only a raw map-hold point, so it is dropped here and
            // replaced by the assignment below. Example: [a, b, c] with no ends becomes [b] after
            // the two removals and [A, b, C] after the assignments, where A and C are the
            // looked-up locations. If a lookup yields null, a set end stays and an unset one gets
            // nothing.
            if (FromLocation == null)
            {
                Waypoints.RemoveAt(0);
            }
            if (ToLocation == null)
            {
                Waypoints.RemoveAt(Waypoints.Count - 1);
            }

            FromLocation = waypointFrom ?? FromLocation;
            ToLocation = waypointTo ?? ToLocation;

            // With fewer than two points left, no query runs and no message is shown.
            if (Waypoints.Count > 1)
            {
                routeQuery.RouteOptimization = Navigation.Optimization;
                // The live collection is handed to the query in the order start, stops,
                // destination.
                routeQuery.Waypoints = Waypoints;
                try
                {
                    Route route = await routeQuery.GetRouteAsync();
                    Distance = route.LengthInMeters;
                    EstimatedTime = route.EstimatedDuration;
                    foreach (RouteLeg leg in route.Legs)
                    {
                        foreach (RouteManeuver maneuver in leg.Maneuvers)
                        {
                            // Stopover and stopover-resume maneuvers mark arriving at and leaving
                            // intermediate stops, so they are kept out of the turn-by-turn list.
                            if (maneuver.InstructionKind != RouteManeuverInstructionKind.Stopover
                                && maneuver.InstructionKind != RouteManeuverInstructionKind.StopoverResume)
                            {
                                Directions.Add(maneuver);
                            }
                        }
                    }
                    AddMapRoute(route);
                }
                catch (Exception e)
                {
                    // Any failure of the route query is logged and reported as no route found.
                    // Distance and time stay at the zeros set by ClearRoute.
                    Log.Write(e);
                    DialogMessage(AppResources.Route, AppResources.NoRouteFound);
                }
            }

            // Reached after both the success path and the failure path, so the gate and the
            // progress bar are restored either way.
            CommandsCanExecute = true;
            ResetProgressBar();
        }

        void CancelTask()
        {
            // Cancel running or last calculate
            if (cts != null)
            {
                cts.Cancel();
                cts = null;

                ResetProgressBar();
                CommandsCanExecute = true;
            }
        }

        protected void ClearRoute()
        {
            // Resets every route result: it removes the drawn route, empties the directions and
            // zeroes distance and time.
            RemoveMapRoute();
            Directions.Clear();
            Distance = 0;
            EstimatedTime = TimeSpan.FromSeconds(0);
        }

        async Task<MapLocation> GetMapLocationAsync(GeoCoordinate waypoint)
        {
            // Returns the first address the reverse geocoder reports for the coordinate. When no
            // address is found, or the lookup throws (the exception is logged), callers receive
            // null.
            try
            {
                reverseGeocode.GeoCoordinate = waypoint;
                IList<MapLocation> locations = await reverseGeocode.GetMapLocationsAsync();
                if (locations.Count > 0)
                {
                    return locations.FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                Log.Write(e);
            }
            return null;
        }

        void Init()
        {
            lengthConverter = new Units.LengthConverter();
        }

        /// <summary>
        /// Init Command properties
        /// </summary>
        void InitCommands()
        {
            // Page
            LoadedCommand = new RelayCommand(Loaded);
            // These page lifecycle hooks drive messenger registration, cancellation and state
            // reset.
            NavigatedFromCommand = new RelayCommand(NavigatedFrom);
            NavigatedToCommand = new RelayCommand(NavigatedTo);
            RemovedFromJournalCommand = new RelayCommand(RemovedFromJournal);

            // Textbox
            SearchFromCommand = new RelayCommand<string>(SearchFrom, s => FromSearchCanExecute);
            SearchToCommand = new RelayCommand<string>(SearchTo, s => ToSearchCanExecute);

            // AppBar
            SwitchCommand = new RelayCommand(Switch, () => SwitchCanExecute);

            // Map
            MapHoldCommand = new RelayCommand<GeoCoordinate>(MapHold, c => CommandsCanExecute);
            RemoveWaypointsCommand = new RelayCommand(RemoveWaypoints, () => RemoveWaypointsCanExecute);
            WaypointTapCommand = new RelayCommand<Ellipse>(WaypointTap, w => CommandsCanExecute);
            PinTapCommand = new RelayCommand<NavigationWaypoint>(PinTap, w => CommandsCanExecute);

            // MapControl
            MeLocationCommand = new RelayCommand(MeLocation, () => CommandsCanExecute);
            CalculateRouteCommand = new RelayCommand(CalculateRoute, () => GetRouteCanExecute);
            MapFullScreenCommand = new RelayCommand(MapFullScreen);
            ZoomInCommand = new RelayCommand(ZoomIn, () => ZoomInCommandCanExecute);
            ZoomOutCommand = new RelayCommand(ZoomOut, () => ZoomOutCommandCanExecute);

            // Navigation Add/Edit
            SaveCommand = new RelayCommand(Save, () => SaveCanExecute);

            // Opens the command gate once every command exists; its setter raises
            // CanExecuteChanged on them.
            CommandsCanExecute = true;
        }

        /// <summary>
        /// Init map settings and properties
        /// </summary>
        void InitMap()
        {
            // Create locations [Search]
            Locations = new List<MapLocation>();

            // Create ObservableCollection of NavigationWaypoint
            Waypoints = new ObservableCollection<NavigationWaypoint>();
            // Any add, remove or reorder of waypoints re-evaluates whether a route can be
            // calculated.
            Waypoints.CollectionChanged += WaypointsCollectionChanged;

            // Create ObservableCollection of Pins
            Pins = new ObservableCollection<NavigationWaypoint>();
            // Pins holds only the start and finish entries; plain stops live only in Waypoints.
            tempWaypoints = new List<NavigationWaypoint>();

            // Initialize Query for Направления
            routeQuery = new RouteQuery();
            routeQuery.TravelMode = TravelMode.Driving;
            geocode = new GeocodeQuery();
            // The geocode query is given a parameterless GeoCoordinate rather than the device
            // position. It may return up to 100 matches, which SearchAsync then filters.
            geocode.GeoCoordinate = new GeoCoordinate();
            geocode.MaxResultCount = 100;
            reverseGeocode = new ReverseGeocodeQuery();

            // Initialize Direction ObservableCollection for Инструкции
            Directions = new ObservableCollection<RouteManeuver>();

            // Map zoom level
            ZoomLevel = MapParams.MinZoomLevel;
        }

        /// <summary>
        /// Init Optimization types for Настройки
        /// </summary>
        void InitOptimization()
        {
            Optimizations = new ObservableCollection<RouteOptimization>();
            // Lists every RouteOptimization value for the settings picker to bind to.
            foreach (RouteOptimization value in Enum.GetValues(typeof(RouteOptimization)))
            {
                Optimizations.Add(value);
            }
        }

        /// <summary>
        /// <see cref="LoadedCommand"/>
        /// </summary>
        protected virtual void Loaded() { }

        /// <summary>
        /// Toggle MapFullScreen
        /// </summary>
        void MapFullScreen()
        {
            // Toggles the map's full-screen mode.
            IsFullscreen = !IsFullscreen;
        }

        /// <summary>
        /// Add waypoint
        /// </summary>
        /// <param name="coordinate"></param>
        async void MapHold(GeoCoordinate coordinate)
        {
            // The held point is added as a plain stop, with no address lookup and no pin. It is
            // looked up only if it ends up first or last when the route is calculated.
            SetProgressBar(String.Empty, true);
            CommandsCanExecute = false;

            AddWaypoint(coordinate);
            ProgressText = AppResources.PointAdded;
            // Commands stay disabled for half a second while the confirmation text is shown.
            await Task.Delay(500);

            CommandsCanExecute = true;
            ResetProgressBar();
        }

        /// <summary>
        /// Send MapCenter
        /// </summary>
        /// <param name="waypoint"></param>
        /// <param name="zoom"></param>
        /// <param name="animation"></param>
        void MapSetView(GeoCoordinate waypoint, double zoom = 14, double course = 0, MapAnimationKind animation = MapAnimationKind.Parabolic)
        {
            // The view applies the centring on receiving this message. The defaults are zoom 14,
            // heading 0 and a parabolic animation.
            Messenger.Default.Send(new MapCenter
            {
                coordinate = waypoint,
                zoom = zoom,
                course = course,
                animation = animation
            }, "MapCenter");
        }

        /// <summary>
        /// Update map using current GeoPosition
        /// </summary>
        async void MeLocation()
        {
            SetProgressBar(AppResources.Searching, true);
            CommandsCanExecute = false;

            // The short await returns control to the dispatcher before the position request
            // starts.
            await Task.Delay(50);

            // Kept in a field so that leaving the page (NavigatedFrom, then CancelTask) can abort
            // the wait.
            cts = new System.Threading.CancellationTokenSource();
            CancellationToken token = cts.Token;
            ClearRoute();

            try
            {
                // A maximum age of zero asks for a fresh fix rather than a cached one, and the
                // request gives up after ten seconds.
                Geoposition position = await App.Geolocator.GetGeopositionAsync(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(10)).AsTask(token);
                if (position != null)
                {
                    GeoCoordinate coordinate = position.Coordinate.ToGeoCoordinate();
                    MapLocation location = await GetMapLocationAsync(coordinate);
                    // The device position becomes the start, replacing any existing start entries,
                    // when its address is found. The map is then centred on the looked-up address
                    // at the default zoom, or on the device position when no address is found.
                    if (location != null)
                    {
                        FromLocation = location;
                        coordinate = location.GeoCoordinate;
                    }
                    MapSetView(coordinate);
                }
            }
            catch (Exception e)
            {
                Log.Write(e);
                // Only this HRESULT produces the position-disabled dialog; other failures, such as
                // cancellation or timeout, are only logged.
                if (e.HResult == unchecked((int)0x80004004))
                {
                    DialogMessage(AppResources.Location, AppResources.PositionDisabled);
                }
            }
            finally
            {
                // Cleared whether the wait succeeded, failed or was cancelled, so a later
                // CancelTask does nothing.
                cts = null;
            }

            CommandsCanExecute = true;
            ResetProgressBar();
        }

        void NavigatedFrom()
        {
            // Leaving the page ends full-screen mode and aborts any pending position request.
            IsFullscreen = false;
            CancelTask();
        }

        protected virtual void NavigatedTo()
        {
            // Registers again only after RemovedFromJournal has unregistered, so handlers are not
            // added twice.
            if (!isRegisteredMessenger) RegisterMessenger();
        }

        void PinTap(NavigationWaypoint waypoint)
        {
            // Zooms to at least 14 and never zooms out: at level 10 it uses 14, and at 16 it keeps
            // 16.
            double zoom = ZoomLevel > 14 ? ZoomLevel : 14;
            MapSetView(waypoint, zoom);
        }

        void RegisterMessenger()
        {
            isRegisteredMessenger = true;

            // A MapLocation message, which is the choice made on the locations page, sets the
            // start or destination. A "Callback" request is answered with the latest search
            // results.
            Messenger.Default.Register<MapLocation>(this, SetLocation);
            Messenger.Default.Register<NotificationMessageAction<IList<MapLocation>>>(this, "Callback", msg =>
            {
                msg.Execute(Locations);
            });
        }

        protected virtual void RemovedFromJournal()
        {
            // Once the page leaves the back stack, messages are no longer handled, and the pivot
            // and zoom return to their starting values.
            UnregisterMessenger();
            PivotIndex = 0;
            ZoomLevel = MapParams.MinZoomLevel;
        }

        void RemoveMapRoute()
        {
            if (MapRoute != null)
            {
                // The "Remove" message carries the same instance that was sent with "Add", so it
                // must be sent before the field is cleared.
                Messenger.Default.Send(new NotificationMessage<MapRoute>(MapRoute, "Remove"), "MapRoute");
                MapRoute = null;
            }
        }

        void RemoveWaypoint(NavigationWaypoint waypoint)
        {
            // A waypoint that compares equal (==) to an end's coordinate clears that end through
            // its setter, which also removes its pin and list entry. Any other waypoint is simply
            // removed from the list.
            if (FromLocation != null && waypoint == FromLocation.GeoCoordinate)
            {
                FromLocation = null;
            }
            else if (ToLocation != null && waypoint == ToLocation.GeoCoordinate)
            {
                ToLocation = null;
            }
            else
            {
                Waypoints.Remove(waypoint);
            }
        }

        void RemoveWaypoints()
        {
            SetProgressBar(String.Empty, true);
            CommandsCanExecute = false;

            // Removes each selected waypoint in turn.
            for (int i = 0; i < tempWaypoints.Count; i++)
            {
                RemoveWaypoint(tempWaypoints[i]);
            }
            // After the selection is emptied, toggling CommandsCanExecute below re-raises
            // RemoveWaypointsCommand, which then reports disabled.
            tempWaypoints.Clear();

            ClearRoute();

            CommandsCanExecute = true;
            ResetProgressBar();
        }

        /// <summary>
        /// Simple text search
        /// </summary>
        /// <param name="term"></param>
        /// <returns></returns>
        async Task<IList<MapLocation>> SearchAsync(string term)
        {
            // Create new locations list
            List<MapLocation> locations = new List<MapLocation>();
            try
            {
                // The shared query is reused, so each search overwrites the previous term.
                geocode.SearchTerm = term;
                // Set list with MapLocations
                IList<MapLocation> items = await geocode.GetMapLocationsAsync();
                // Filter only location with city field
                for (int i = 0; i < items.Count; i++)
                {
                    // Results without a city are dropped because the start and destination fields
                    // show the city. For example, 5 matches of which 2 lack a city give 3 results;
                    // a failed query gives an empty list after logging.
                    if (!String.IsNullOrWhiteSpace(items[i].Information.Address.City))
                    {
                        locations.Add(items[i]);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Write(e);
            }
            return locations;
        }

        /// <summary>
        /// Simple text search From address
        /// </summary>
        /// <param name="term"></param>
        async void SearchFrom(string term)
        {
            SetProgressBar(AppResources.Searching, true);
            CommandsCanExecute = false;

            ClearRoute();
            // Stored in Locations so that a later "Callback" request can read these results.
            Locations = await SearchAsync(term);

            // No match shows a dialog, and a single match becomes the start directly. Several
            // matches go to the locations page, and the pick comes back as a MapLocation message
            // that SetLocation routes using search.
            if (Locations.Count == 0)
            {
                DialogMessage(term, AppResources.LocationNotFound);
            }
            else if (Locations.Count == 1)
            {
                FromLocation = Locations[0];
            }
            else
            {
                search = Search.From;
                Messenger.Default.Send<IList<MapLocation>>(Locations);
                navigation.NavigateTo(@"/View/Navigation/LocationsView.xaml", false);
            }
            // Commands reopen right after navigating away, before any location has been picked.
            CommandsCanExecute = true;
            ResetProgressBar();
        }

        /// <summary>
        /// Simple text search To address
        /// </summary>
        /// <param name="term"></param>
        async void SearchTo(string term)
        {
            SetProgressBar(AppResources.Searching, true);
            CommandsCanExecute = false;

            // Follows the same flow as SearchFrom, but the result fills the destination.
            ClearRoute();
            Locations = await SearchAsync(term);

            if (Locations.Count == 0)
            {
                DialogMessage(term, AppResources.LocationNotFound);
            }
            else if (Locations.Count == 1)
            {
                ToLocation = Locations[0];
            }
            else
            {
                search = Search.To;
                Messenger.Default.Send<IList<MapLocation>>(Locations);
                navigation.NavigateTo(@"/View/Navigation/LocationsView.xaml", false);
            }
            CommandsCanExecute = true;
            ResetProgressBar();
        }

        void SetLocation(MapLocation location)
        {
            // Any value of search other than Search.From sets the destination.
            if (search == Search.From) FromLocation = location;   // Set FROM
            else ToLocation = location;                           // Set TO
        }

        void Switch()
        {
            SetProgressBar(String.Empty, true);
            CommandsCanExecute = false;

            // Both ends are cleared first so that their setters take their waypoints and pins out
            // of the lists. Only the intermediate stops then remain to be reversed.
            MapLocation mapLocationFrom = FromLocation;
            MapLocation mapLocationTo = ToLocation;
            FromLocation = null;
            ToLocation = null;

            // Example: [F, a, b, T] becomes [a, b], then [b, a], and after the swapped ends are
            // reassigned, [T, b, a, F].
            IList<NavigationWaypoint> reversedWaypoints = Waypoints.Reverse().ToList();
            Waypoints.Clear();
            for (int i = 0; i < reversedWaypoints.Count; i++)
            {
                Waypoints.Add(reversedWaypoints[i]);
            }

            FromLocation = mapLocationTo;
            ToLocation = mapLocationFrom;

            CommandsCanExecute = true;
            ResetProgressBar();
        }

        void UnregisterMessenger()
        {
            // Lets NavigatedTo know that registration is needed again.
            isRegisteredMessenger = false;

            Messenger.Default.Unregister<MapLocation>(this);
            Messenger.Default.Unregister<NotificationMessageAction<IList<MapLocation>>>(this);
        }

        /// <summary>
        /// ObservableCollection Waypoints changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void WaypointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Refreshes the route command, whose predicate reads Waypoints.Count.
            CalculateRouteCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Select | Unselect waypoint for remove
        /// </summary>
        /// <param name="point"></param>
        void WaypointTap(Ellipse point)
        {
            // InvertColor flips the fill, so a second tap restores it. The cast needs the fill to
            // be a SolidColorBrush, and the waypoint comes from the ellipse's Tag.
            point.Fill = ((SolidColorBrush)point.Fill).InvertColor();

            NavigationWaypoint waypoint = (NavigationWaypoint)point.Tag;
            // Remove returns false when the waypoint was not selected, so one call both deselects
            // a selected point and detects a new selection.
            if (!tempWaypoints.Remove(waypoint))
            {
                tempWaypoints.Add(waypoint);
            }
            RemoveWaypointsCommand.RaiseCanExecuteChanged();
        }

        void ZoomIn()
        {
            // Each step is 0.15 and the result is clamped: 19.9 gives 20.05, which is cut to 20.
            double zoom = ZoomLevel + MapParams.ZoomStep;
            ZoomLevel = zoom > MapParams.MaxZoomLevel ? MapParams.MaxZoomLevel : zoom;
        }

        void ZoomOut()
        {
            // The result is clamped at 1: for example, 1.1 gives 0.95, which becomes 1.
            double zoom = ZoomLevel - MapParams.ZoomStep;
            ZoomLevel = zoom < MapParams.MinZoomLevel ? MapParams.MinZoomLevel : zoom;
        }
        #endregion private-methods
    }
}
