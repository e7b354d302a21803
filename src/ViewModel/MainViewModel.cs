/*
 * The main screen's view model. It loads trips from the database into month groups and a
 * favourites list, keeps today, week and month totals, and runs the delete, new-trip, settings and
 * import commands. The constructor stops any running trip, then sets up the geolocator, commands,
 * groups, favourites and stats, and finally registers Messenger handlers. Other views reach it
 * through those handlers: trip add, remove and favourite notifications, the file picked for
 * import, and the SkyDrive callback request. The CommandsCanExecute flag is shared state:
 * downloads and stats loading set it false while they run, which disables the gated commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Linq;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CarTracking.Common;
using CarTracking.Logs;
using CarTracking.Model;
using CarTracking.Model.SkyDrive;
using CarTracking.Model.Stats;
using CarTracking.Model.Xml;
using CarTracking.Resources;
using CarTracking.Services;
using CarTracking.Units;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Live;
using Microsoft.Phone.Shell;
using Windows.Devices.Geolocation;
using Geolocator = Windows.Devices.Geolocation.Geolocator;
using File = CarTracking.Model.SkyDrive.File;

namespace CarTracking.ViewModel
{
	public class MainViewModel : ViewModelBaseEx
	{
		private Model.Trip _activeTrip;
		private bool _commandsCanExecute;
		private CurrentStats _monthStats;
		private int _selectedPivotItem;
		private CurrentStats _todayStats;
		private CurrentStats _weekStats;
		/// <summary>
		/// Set together with procedure by the parameterless Download and cleared by the "Callback"
		/// handler. Because both are nullable, a callback is answered only while a request is
		/// pending.
		/// </summary>
		private FileFormat? fileFormat = null;
		/// <summary>
		/// Non-null only while Download(File) is running, so NavigatedFrom can tell that a download
		/// is in progress and cancel it.
		/// </summary>
		private CancellationTokenSource cts;
		/// <summary>
		/// Becomes true after the first GetStats, so selecting the stats pivot triggers a load only
		/// once; GetStatsCommand can still reload later.
		/// </summary>
		private bool isInitStats;
		private LengthConverter lengthConverter;
		private Procedure? procedure;
		private TripReader tripReader;

		public MainViewModel(INavigationService navigationService, ISkyDriveService skyDriveService, DatabaseService dbService, SettingsService settingsService)
		{
			navigation = navigationService;
			SkyDrive = skyDriveService;
			db = dbService;
			Settings = settingsService;
			PhoneApplicationService.Current.UserIdleDetectionMode = Settings.LockScreen ? IdleDetectionMode.Enabled : IdleDetectionMode.Disabled;

			// Initialize the properties
			Init();
			// InitCommands must run before anything sets CommandsCanExecute, because that setter
			// calls RaiseCanExecuteChanged on every command. InitGroups and InitFavouriteTrips are
			// async void, so Groups and FavouriteTrips stay null until their awaits finish. If
			// they fail, the error is logged and the collection stays null.
			InitGeolocator();
			InitCommands();
			InitGroups();
			InitFavouriteTrips();
			InitStats();
			RegisterMessenger();
		}

		public Model.Trip ActiveTrip
		{
			get { return _activeTrip; }
			private set { Set(() => ActiveTrip, ref _activeTrip, value); }
		}

		public bool CommandsCanExecute
		{
			get { return _commandsCanExecute; }
			private set
			{
				// Set returns true only when the value actually changes, so the commands are
				// re-queried only when the gate flips.
				if (Set(() => CommandsCanExecute, ref _commandsCanExecute, value))
				{
					TripTapCommand.RaiseCanExecuteChanged();
					DeleteCommand.RaiseCanExecuteChanged();
					NewTripCommand.RaiseCanExecuteChanged();
					DownloadCommand.RaiseCanExecuteChanged();
					SettingsCommand.RaiseCanExecuteChanged();
				}
			}
		}

		public RelayCommand<Model.Trip> DeleteCommand { get; private set; }
		public string DistanceUnit { get { return lengthConverter.GetUnitName(Settings.Unit); } }
		public RelayCommand DownloadCommand { get; private set; }
		public ObservableCollection<Model.Trip> FavouriteTrips { get; private set; }
		public RelayCommand GetStatsCommand { get; private set; }
		public ObservableCollection<TripsGroup<Model.Trip>> Groups { get; private set; }
		public RelayCommand LoadedCommand { get; private set; }

		private CurrentStats MonthStats
		{
			get { return _monthStats; }
			set { Set(() => MonthStats, ref _monthStats, value); }
		}

		public double MonthDistanceFormat { get { return lengthConverter.ConvertFromMetric(MonthStats.Distance, Settings.Unit); } }
		/// <summary>
		/// The month bar is the full scale: it is 100 whenever the month has any distance. Week is
		/// a percentage of the month and today is a percentage of the week. For example, 5 km today
		/// and 20 km this week gives TodayDistancePerc = 25.
		/// </summary>
		public double MonthDistancePerc { get { return MonthStats.Distance > 0 ? 100 : 0; } }
		public string MonthElapsedTime { get { return TimeHelper.Format(MonthStats.ElapsedTime); } }
		public RelayCommand NavigatedFromCommand { get; private set; }
		public RelayCommand NavigatedToCommand { get; private set; }
		public RelayCommand NewTripCommand { get; private set; }

		public int SelectedPivotItem
		{
			get { return _selectedPivotItem; }
			set
			{
				if (Set(() => SelectedPivotItem, ref _selectedPivotItem, value))
				{
					// Index 2 is the pivot item that shows the stats, which are loaded lazily on
					// its first selection.
					if (value == 2 && !isInitStats)
					{
						GetStats();
					}
				}
			}
		}

		public Model.Trip SelectedTrip { get; set; }
		public RelayCommand SettingsCommand { get; private set; }
		public RelayCommand StatsCommand { get; private set; }

		private CurrentStats TodayStats
		{
			get { return _todayStats; }
			set { Set(() => TodayStats, ref _todayStats, value); }
		}

		public double TodayDistanceFormat { get { return lengthConverter.ConvertFromMetric(TodayStats.Distance, Settings.Unit); } }
		public double TodayDistancePerc { get { return WeekStats.Distance > 0 ? 100 * TodayStats.Distance / WeekStats.Distance : 0; } }
		public string TodayElapsedTime { get { return TimeHelper.Format(TodayStats.ElapsedTime); } }
		public RelayCommand<Model.Trip> TripTapCommand { get; private set; }

		private CurrentStats WeekStats
		{
			get { return _weekStats; }
			set { Set(() => WeekStats, ref _weekStats, value); }
		}

		public double WeekDistanceFormat { get { return lengthConverter.ConvertFromMetric(WeekStats.Distance, Settings.Unit); } }
		public double WeekDistancePerc { get { return MonthStats.Distance > 0 ? 100 * WeekStats.Distance / MonthStats.Distance : 0; } }
		public string WeekElapsedTime { get { return TimeHelper.Format(WeekStats.ElapsedTime); } }

		private void AddFavourite(Model.Trip trip)
		{
			FavouriteTrips.Add(trip);
		}

		private void AddLoadedTrip(Model.Trip trip)
		{
			// The imported trip's car is swapped for the database car with the same name, so the
			// trip refers to a car that already exists. If no such car exists, a "Reload"
			// notification is sent on the "Cars" token and the trip keeps the car it was read
			// with.
			var car = db.GetCar(trip.Car.Name);
			if (car != null)
			{
				trip.Car = car;
			}
			else
			{
				Messenger.Default.Send(new NotificationMessage("Reload"), "Cars");
			}

			AddTripToGroup(trip);
		}

		private void AddTrip(Model.Trip trip)
		{
			AddTripToGroup(trip);
			SelectedTrip = trip;
		}

		/// <summary>
		/// Groups are keyed by the year and month of Created. A missing group is created and put at
		/// the top, and the trip goes to the top of its group. The trip is then written to the
		/// database; a failure is only logged, so the trip still shows in the lists.
		/// </summary>
		private void AddTripToGroup(Model.Trip trip)
		{
			var group = GetGroup(trip);
			if (group == null)
			{
				group = new TripsGroup<Model.Trip>(new DateTime(trip.Created.Date.Year, trip.Created.Date.Month, 1));
				Groups.Insert(0, group);
			}
			group.Insert(0, trip);

			try
			{
				db.Trips.InsertOnSubmit(trip);
				db.SubmitChanges(ConflictMode.ContinueOnConflict);
			}
			catch (Exception e)
			{
				Log.Write(e);
			}
		}

		private void ChangeUnit()
		{
			RaisePropertyChanged(() => TodayDistanceFormat);
			RaisePropertyChanged(() => WeekDistanceFormat);
			RaisePropertyChanged(() => MonthDistanceFormat);
			RaisePropertyChanged(() => DistanceUnit);
		}

		/// <summary>
		/// Removes the trip from its month group and from the favourites, and drops the group once
		/// it is empty. Waypoints are queued for deletion before the trip itself, and both are
		/// submitted together.
		/// </summary>
		private void Delete(Model.Trip trip)
		{
			var group = GetGroup(trip);
			group.Remove(trip);

			if (trip.Favourite)
			{
				FavouriteTrips.Remove(trip);
			}

			if (group.Count == 0)
			{
				Groups.Remove(group);
			}

			try
			{
				// A trip not opened in this session has no waypoints loaded; its stored ones go too.
				db.Waypoints.DeleteAllOnSubmit(trip.Waypoints ?? db.GetWaypointsAsync(trip.Id).Result);
				db.Trips.DeleteOnSubmit(trip);
				db.SubmitChanges(ConflictMode.ContinueOnConflict);
			}
			catch (Exception e)
			{
				Log.Write(e);
			}
		}

		private void Delete(Model.Trip trip, bool goBack)
		{
			// goBack is true only for the Messenger "Remove" request. In that case, after
			// deleting, navigation returns from the page that sent the request.
			Action<Model.Trip> action = (t) =>
			{
				Delete(t);
				if (goBack)
				{
					navigation.GoBack();
				}
			};

			// The action runs only if the user confirms the dialog.
			DialogMessage(trip.Title, AppResources.DeleteTripConfirm, trip, action);
		}

		private void Download()
		{
			if (!SignIn())
			{
				return;
			}

			// Tells the folder view which type asked and for what procedure and format. The fields
			// below let the "Callback" handler answer it later.
			Messenger.Default.Send(new SkyDriveMessage(GetType(), Procedure.Load, FileFormat.Xml));
			procedure = Procedure.Load;
			fileFormat = FileFormat.Xml;
			navigation.NavigateTo("/View/SkyDrive/FoldersView.xaml", false);
		}

		/// <summary>
		/// Runs when the folder view sends back the picked file. It disables the commands, creates
		/// the TripReader on first use and makes a fresh token for NavigatedFrom to cancel. The
		/// progress handler is empty. A Live error shows a no-internet dialog, cancellation is only
		/// logged, bad XML shows an incorrect-format dialog, and anything else is logged. The gate
		/// and progress bar are restored on every path.
		/// </summary>
		private async void Download(File file)
		{
			SetProgressBar(AppResources.Downloading, true);
			// Disable navigation and commands
			CommandsCanExecute = false;

			if (tripReader == null)
			{
				tripReader = new TripReader();
			}

			cts = new CancellationTokenSource();
			var progressIndicator = new Progress<LiveOperationProgress>(progress => { });

			try
			{
				// Download file
				var stream = await SkyDrive.DownloadFileAsync(file.Id, cts.Token, progressIndicator);
				if (stream != null)
				{
					ProgressText = AppResources.Working;
					// Read data from stream
					using (var reader = new StreamReader(stream))
					{
						// Create trip from xml string
						AddLoadedTrip(tripReader.Read(reader.ReadToEnd()));
					}
				}
			}
			catch (LiveConnectException e)
			{
				Log.Write(e);
				DialogMessage(AppResources.SkyDrive, AppResources.NoInternet);
			}
			catch (TaskCanceledException e)
			{
				Log.Write(e);
			}
			catch (System.Xml.XmlException e)
			{
				Log.Write(e);
				DialogMessage(AppResources.Xml, AppResources.IncorrectFileFormat);
			}
			catch (Exception e)
			{
				Log.Write(e);
			}
			finally
			{
				cts = null;
			}

			// Enable navigation and commands
			CommandsCanExecute = true;
			ResetProgressBar();
		}

		private TripsGroup<Model.Trip> GetGroup(Model.Trip trip)
		{
			// Returns the first group with the trip's year and month, or null if there is none.
			return Groups.Where(t => t.Date.Year == trip.Created.Date.Year && t.Date.Month == trip.Created.Date.Month).FirstOrDefault();
		}

		/// <summary>
		/// Pending changes are submitted first, on a background thread, so that newly added or
		/// deleted trips are counted. Count and Sum run after the await. If a period has no rows,
		/// its values are reset to zero. Each assignment raises PropertyChanged on the CurrentStats
		/// object, and the *StatsPropertyChanged handlers turn that into updates of the formatted
		/// properties.
		/// </summary>
		private async void GetStats()
		{
			SetProgressBar(AppResources.Loading, true);
			// Disable navigation and commands
			CommandsCanExecute = false;

			// Get stats from db
			IQueryable<CurrentStats> monthStats = null;
			IQueryable<CurrentStats> weekStats = null;
			IQueryable<CurrentStats> todayStats = null;

			await Task.Run(() =>
			{
				try
				{
					db.SubmitChanges(ConflictMode.ContinueOnConflict);
				}
				catch (Exception e)
				{
					Log.Write(e);
				}

				monthStats = db.GetMonthStatsAsync();
				weekStats = db.GetWeekStatsAsync();
				todayStats = db.GetTodayStatsAsync();

			});

			// Set stats for month
			if (monthStats != null && monthStats.Count() > 0)
			{
				MonthStats.Distance = monthStats.Sum(d => d.Distance);
				MonthStats.ElapsedTime = monthStats.Sum(d => d.ElapsedTime);
			}
			else
				MonthStats.Distance = MonthStats.ElapsedTime = 0;

			// Set stats for week
			if (weekStats != null && weekStats.Count() > 0)
			{
				WeekStats.Distance = weekStats.Sum(d => d.Distance);
				WeekStats.ElapsedTime = weekStats.Sum(d => d.ElapsedTime);
			}
			else
				WeekStats.Distance = WeekStats.ElapsedTime = 0;

			// Set stats for today
			if (todayStats != null && todayStats.Count() > 0)
			{
				TodayStats.Distance = todayStats.Sum(d => d.Distance);
				TodayStats.ElapsedTime = todayStats.Sum(d => d.ElapsedTime);
			}
			else
				TodayStats.Distance = TodayStats.ElapsedTime = 0;

			isInitStats = true;

			// Enable navigation and commands
			CommandsCanExecute = true;
			ResetProgressBar();
		}

		private void Init()
		{
			lengthConverter = new LengthConverter();
			// Stop running trip if exist and update to stopped
			db.StopRunningTrip();
		}

		private void InitCommands()
		{
			NavigatedFromCommand = new RelayCommand(NavigatedFrom);
			NavigatedToCommand = new RelayCommand(NavigatedTo);
			LoadedCommand = new RelayCommand(Loaded);

			// StatsCommand is the only navigation command here that ignores the CommandsCanExecute
			// gate.
			NewTripCommand = new RelayCommand(() => navigation.NavigateTo("/View/Trip/NewTripView.xaml", false), () => CommandsCanExecute);
			TripTapCommand = new RelayCommand<Model.Trip>(TripTap, t => CommandsCanExecute);

			DownloadCommand = new RelayCommand(Download, () => CommandsCanExecute);
			SettingsCommand = new RelayCommand(() => navigation.NavigateTo("/View/SettingsView.xaml", false), () => CommandsCanExecute);

			DeleteCommand = new RelayCommand<Model.Trip>(trip => Delete(trip, false), t => CommandsCanExecute);

			GetStatsCommand = new RelayCommand(GetStats, () => CommandsCanExecute);
			StatsCommand = new RelayCommand(() => navigation.NavigateTo("/View/StatsView.xaml", false));
			CommandsCanExecute = true;
		}

		private async void InitFavouriteTrips()
		{
			try
			{
				var list = await db.GetFavouriteTripsAsync();
				FavouriteTrips = new ObservableCollection<Model.Trip>(list);
			}
			catch (Exception e)
			{
				Log.Write(e);
			}
		}

		private void InitGeolocator()
		{
			// Shared through App.Geolocator. MovementThreshold is in metres, so a position update
			// is raised only after about 100 m of movement.
			App.Geolocator = new Geolocator();
			App.Geolocator.DesiredAccuracy = PositionAccuracy.High;
			App.Geolocator.MovementThreshold = 100;
		}

		private async void InitGroups()
		{
			try
			{
				var list = await db.GetTripsAsync();
				Groups = new ObservableCollection<TripsGroup<Model.Trip>>(list);
			}
			catch (Exception e)
			{
				Log.Write(e);
			}
		}

		/// <summary>
		/// The handlers subscribed here forward changes to the inner Distance and ElapsedTime
		/// properties as changes to the formatted and percentage properties bound by the view.
		/// </summary>
		private void InitStats()
		{
			MonthStats = new CurrentStats();
			MonthStats.PropertyChanged += MonthStatsPropertyChanged;

			WeekStats = new CurrentStats();
			WeekStats.PropertyChanged += WeekStatsPropertyChanged;

			TodayStats = new CurrentStats();
			TodayStats.PropertyChanged += TodayStatsPropertyChanged;
		}

		private void Loaded()
		{
			// Clears the trip that TripTap selected, so returning to this page leaves no trip
			// selected.
			SelectedTrip = null;
		}

		private void MonthStatsPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Distance")
			{
				RaisePropertyChanged(() => MonthDistanceFormat);
				RaisePropertyChanged(() => MonthDistancePerc);
				RaisePropertyChanged(() => WeekDistancePerc);
			}
			else if (e.PropertyName == "ElapsedTime")
			{
				RaisePropertyChanged(() => MonthElapsedTime);
			}
		}

		private void NavigatedFrom()
		{
			// Leaving the page during a download cancels it and restores the gate and progress bar
			// at once, rather than waiting for Download(File) to unwind.
			if (cts != null)
			{
				cts.Cancel();
				cts = null;
				CommandsCanExecute = true;
				ResetProgressBar();
			}
		}

		private void NavigatedTo()
		{
			// Redirects to the privacy policy page on every navigation here until
			// Settings.PrivacyPolicy is true.
			if (!Settings.PrivacyPolicy)
			{
				navigation.NavigateTo("/View/PrivacyPolicyView.xaml", true);
			}
		}

		private void RegisterMessenger()
		{
			// Trip notifications from other views. Any notification text not listed below is
			// ignored.
			Messenger.Default.Register<NotificationMessage<Model.Trip>>(this, msg =>
			{
				switch (msg.Notification)
				{
					case "Add":
						AddTrip(msg.Content);
						break;
					case "Remove":
						Delete(msg.Content, true);
						break;
					case "AddFavourite":
						AddFavourite(msg.Content);
						break;
					case "RemoveFavourite":
						RemoveFavourite(msg.Content);
						break;
				}

			});

			Messenger.Default.Register<NotificationMessage<File>>(this, f =>
			{
				// Only files requested by this view model are imported; other targets are left to
				// their own handlers.
				if (f.Target == GetType())
				{
					Download(f.Content);
				}
			});

			Messenger.Default.Register<SkyDriveMessage>(this, "Callback", m =>
			{
				// Answers the folder view's callback request only if Download stored a pending
				// request, and then clears it, so each request is answered once.
				if (procedure != null && fileFormat != null)
				{
					m.Callback(GetType(), procedure, fileFormat);
					procedure = null;
					fileFormat = null;
				}
			});

			// When the distance unit changes, the formatted distances and the unit name are
			// re-read through ChangeUnit.
			Messenger.Default.Register<PropertyChangedMessage<Units.Unit>>(this, msg => ChangeUnit());
		}

		private void RemoveFavourite(Model.Trip trip)
		{
			FavouriteTrips.Remove(trip);
		}

		private void TodayStatsPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Distance")
			{
				RaisePropertyChanged(() => TodayDistanceFormat);
				RaisePropertyChanged(() => TodayDistancePerc);
			}
			else if (e.PropertyName == "ElapsedTime")
			{
				RaisePropertyChanged(() => TodayElapsedTime);
			}
		}

		private void TripTap(Model.Trip trip)
		{
			// SelectedTrip is set before navigating so that the trip page can read it.
			SelectedTrip = trip;
			navigation.NavigateTo("/View/Trip/TripView.xaml", false);
		}

		private void WeekStatsPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Distance")
			{
				RaisePropertyChanged(() => WeekDistanceFormat);
				RaisePropertyChanged(() => WeekDistancePerc);
				RaisePropertyChanged(() => TodayDistancePerc);
			}
			else if (e.PropertyName == "ElapsedTime")
			{
				RaisePropertyChanged(() => WeekElapsedTime);
			}
		}
	}
}
