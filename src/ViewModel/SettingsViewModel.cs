/*
 * Backs the settings page. Most properties read and write straight through to the shared
 * SettingsService. The account name, quota and free space are instead held in fields filled from
 * the cloud-storage service. The constructor builds the commands and option lists before any
 * binding reads them. On load the quota is refreshed if a connection already exists. A session
 * change from the sign-in control either signs in and fetches the name and quota, or clears them
 * and signs out. Location and unit changes are broadcast through the MVVM Light messenger so other
 * listeners can react.
 */
using System.Collections.ObjectModel;
using System.Data.Linq;
using System.Threading.Tasks;
using CarTracking.Common;
using CarTracking.Logs;
using CarTracking.Maps;
using CarTracking.Resources;
using CarTracking.Services;
using CarTracking.Units;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Live;
using Microsoft.Live.Controls;
using Microsoft.Phone.Shell;

namespace CarTracking.ViewModel
{
    public class SettingsViewModel : ViewModelBaseEx
    {
        #region Fields

        /// <summary>
        /// Free and total storage as returned by the service; both are 0 while signed out, and the
        /// percentage and label are derived from them.
        /// </summary>
        private long _available;
        private string _name;
        private long _quota;

        #endregion

        #region Ctor

        /// <summary>
        /// The services are stored first because each Init step reads them. The commands and lists
        /// are also assigned here because their properties raise no change notification, so a view
        /// bound earlier would never see a later assignment.
        /// </summary>
        public SettingsViewModel(DatabaseService dbService, ISkyDriveService skyDriveService, SettingsService settingsService)
        {
            db = dbService;
            SkyDrive = skyDriveService;
            Settings = settingsService;

            Init();
            InitCommands();
            InitGpsFileFormats();
            InitMapLinks();
            InitUnits();
        }

        #endregion

        #region Properties

        public long Available
        {
            get { return _available; }
            private set
            {
                // Set returns true only when the value actually changed, so the percentage is
                // re-announced just for real updates.
                if (Set(() => Available, ref _available, value))
                    RaisePropertyChanged(() => QuotaPerc);
            }
        }

        public bool ColorMode
        {
            get { return Settings.MapColorMode; }
            set
            {
                if (value == Settings.MapColorMode)
                    return;

                Settings.MapColorMode = value;
                // The label depends on this setting, so it is re-announced after the new value is
                // written.
                RaisePropertyChanged(() => ColorModeText);
            }
        }

        public string ColorModeText
        {
            get
            {
                return Settings.MapColorMode ?
                    AppResources.NightlyMode
                  : AppResources.DailyMode;
            }
        }

        public ObservableCollection<FileFormat> GpsFileFormats { get; private set; }

        public string GpsFileName
        {
            get { return Settings.GpsFileName; }
            set
            {
                if (value == Settings.GpsFileName)
                    return;

                // A blank entry falls back to the default pattern and other input is trimmed, so "
                // route " is stored as "route". Raising the change afterwards pushes the
                // normalized text back into the text box.
                if (string.IsNullOrWhiteSpace(value))
                    Settings.GpsFileName = "gps_{id}";
                else
                    Settings.GpsFileName = value.Trim();

                RaisePropertyChanged(() => GpsFileName);
            }
        }

        public RelayCommand LoadedCommand { get; private set; }

        public bool LocationServices
        {
            get { return Settings.LocationServices; }
            set
            {
                if (value == Settings.LocationServices)
                    return;

                Settings.LocationServices = value;
                // Receivers registered with the "LocationServices" token get the new flag.
                Messenger.Default.Send(value, "LocationServices");
            }
        }

        public bool LockScreen
        {
            get { return Settings.LockScreen; }
            set
            {
                if (value == Settings.LockScreen)
                    return;

                Settings.LockScreen = value;
                // Disabled idle detection keeps the phone from locking the screen while the app
                // runs; Enabled lets it lock as usual.
                PhoneApplicationService.Current.UserIdleDetectionMode = value ?
                    IdleDetectionMode.Enabled
                  : IdleDetectionMode.Disabled;
            }
        }

        public ObservableCollection<MapLink> MapLinks { get; private set; }

        public string Name
        {
            get { return _name; }
            private set
            {
                Set(() => Name, ref _name, value);
            }
        }

        public long Quota
        {
            get { return _quota; }
            private set
            {
                if (Set(() => Quota, ref _quota, value))
                    RaisePropertyChanged(() => QuotaPerc);
            }
        }

        public double QuotaPerc
        {
            get
            {
                // Every read of the percentage also re-announces QuotaText, so the label refreshes
                // whenever Available or Quota changes.
                RaisePropertyChanged(() => QuotaText);

                // A zero quota, as after sign-out, is replaced by 1 to avoid dividing by zero,
                // which gives 0 when both values are 0. The calculation uses long arithmetic, so
                // Quota 3 and Available 1 give 100*2/3 = 66.
                var quota = Quota == 0 ? 1 : Quota;

                return 100 * (Quota - Available) / quota;
            }
        }

        public string QuotaText
        {
            get
            {
                // Free space comes first, then the resource word, then the total.
                return string.Format(
                    "{0} {1} {2}",
                    StorageUnit.Format(Available),
                    AppResources.FreeOf,
                    StorageUnit.Format(Quota));
            }
        }

        public RelayCommand<LiveConnectSessionChangedEventArgs> SessionChangedCommand { get; private set; }

        public string TripFileName
        {
            get { return Settings.TripFileName; }
            set
            {
                if (value == Settings.TripFileName)
                    return;

                // Follows the same blank-to-default and trimming rule as GpsFileName.
                if (string.IsNullOrWhiteSpace(value))
                    Settings.TripFileName = "trip_{id}";
                else
                    Settings.TripFileName = value.Trim();

                RaisePropertyChanged(() => TripFileName);
            }
        }

        public ObservableCollection<Unit> Units { get; private set; }

        public Unit UnitsOption
        {
            get { return Settings.Unit; }
            set
            {
                if (value == Settings.Unit)
                    return;

                // The old value is kept so the message carries both the old and new unit under the
                // name "Units".
                var old = Settings.Unit;
                Settings.Unit = value;
                Messenger.Default.Send(new PropertyChangedMessage<Unit>(old, Settings.Unit, "Units"));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Failures are logged and swallowed, so a failed lookup leaves the previous name in place.
        /// </summary>
        private async Task GetMeAsync()
        {
            try
            {
                var me = await SkyDrive.GetMeAsync();
                Name = me["name"].ToString();
            }
            catch (System.Exception e)
            {
                Log.Write(e);
            }
        }

        /// <summary>
        /// If the call or a cast fails, the exception is logged and any value not yet assigned
        /// keeps its earlier value.
        /// </summary>
        private async Task GetQuotaAsync()
        {
            try
            {
                var quota = await SkyDrive.GetQuotaAsync();
                Quota = (long)quota["quota"];
                Available = (long)quota["available"];
            }
            catch (System.Exception e)
            {
                Log.Write(e);
            }
        }

        private void Init()
        {
            // Announces the label computed from the stored map mode at start-up.
            RaisePropertyChanged(() => ColorModeText);
        }

        private void InitCommands()
        {
            LoadedCommand = new RelayCommand(Loaded);
            SessionChangedCommand = new RelayCommand<LiveConnectSessionChangedEventArgs>(SessionChanged);
        }

        private void InitGpsFileFormats()
        {
            GpsFileFormats = new ObservableCollection<FileFormat>();
            foreach (FileFormat format in FileFormat.GetValues(typeof(FileFormat)))
            {
                // Xml and Db are left out of the GPS export choices.
                if (format != FileFormat.Xml && format != FileFormat.Db)
                    GpsFileFormats.Add(format);
            }
        }

        private void InitMapLinks()
        {
            MapLinks = new ObservableCollection<MapLink>();
            foreach (MapLink link in MapLink.GetValues(typeof(MapLink)))
            {
                MapLinks.Add(link);
            }
        }

        private void InitUnits()
        {
            Units = new ObservableCollection<Unit>();
            foreach (Unit unit in Unit.GetValues(typeof(Unit)))
            {
                Units.Add(unit);
            }
        }

        /// <summary>
        /// Runs as async void from the command. Only the quota is refreshed here, because the name
        /// is fetched at sign-in.
        /// </summary>
        private async void Loaded()
        {
            if (SkyDrive.IsConnected)
                await GetQuotaAsync();
        }

        private void ResetAccount()
        {
            // Zeroing Quota and Available also brings the percentage to 0 through their setters.
            Name = string.Empty;
            Available = 0;
            Quota = 0;
        }

        private async void SessionChanged(LiveConnectSessionChangedEventArgs e)
        {
            // The progress bar is shown for the whole change and is reset at the end even when the
            // event carries an error. In that case nothing else happens.
            SetProgressBar("", true);

            if (e.Error == null)
            {
                // Signs in only on a transition, when the session is connected but the service is
                // not yet connected. The name and quota are fetched after SignIn hands the session
                // to the service.
                if (e.Status == LiveConnectSessionStatus.Connected
                    && !SkyDrive.IsConnected)
                {
                    SkyDrive.SignIn(e.Session);
                    await GetMeAsync();
                    await GetQuotaAsync();
                }
                else if (e.Status != LiveConnectSessionStatus.Connected
                         && SkyDrive.IsConnected)
                {
                    // The status is no longer connected while the service still reports a
                    // connection, so the account data is cleared before signing out.
                    ResetAccount();
                    SkyDrive.SignOut();
                }
            }

            ResetProgressBar();
        }

        #endregion
    }
}
