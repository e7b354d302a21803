/*
 * Backs the page for one stop of a journey. It reads the stop from TripViewModel's selected
 * waypoint on every access, shows its distance in the user's unit and its elapsed time, builds a
 * map link for sharing by e-mail or SMS, and tracks the marker attached to the stop. Markers move
 * through the messenger: a Pin sent with the Update token replaces Pin, Save broadcasts Pin, and
 * Delete broadcasts the waypoint with the Delete token, each followed by going back. Pin is filled
 * from the waypoint on navigation only while it is null, and it is cleared when the page leaves
 * the back stack.
 */
using CarTracking.Common;
using CarTracking.Maps;
using CarTracking.Model;
using CarTracking.Resources;
using CarTracking.Services;
using CarTracking.Units;
using CarTracking.ViewModel.Trip;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Phone.Tasks;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;

namespace CarTracking.ViewModel
{
	public class WaypointViewModel : ViewModelBaseEx
	{
		private Model.Pin _pin;
		private LengthConverter lengthConverter;

		public WaypointViewModel(INavigationService navigationService, SettingsService settingsService)
		{
			navigation = navigationService;
			Settings = settingsService;
			Init();
			InitCommands();
			RegisterMessenger();
		}

		public RelayCommand DeleteCommand { get; private set; }

		/// <summary>
		/// Deleting is blocked while the stop's trip is still running, and DeleteCommand uses this
		/// as its can-execute test.
		/// </summary>
		public bool DeleteCanExecute
		{
			get { return !Waypoint.Trip.IsRunning; }
		}

		/// <summary>
		/// Waypoint.Distance is held in metric units and is converted to the unit chosen in
		/// settings on each read.
		/// </summary>
		public double Distance
		{
			get { return lengthConverter.ConvertFromMetric(Waypoint.Distance, Settings.Unit); }
		}

		public string DistanceUnit
		{
			get { return lengthConverter.GetUnitName(Settings.Unit); }
		}

		public string Duration
		{
			get { return TimeHelper.Format(Waypoint.ElapsedSeconds); }
		}

		public RelayCommand EmailTapCommand { get; private set; }

		public RelayCommand MessageTapCommand { get; private set; }

		public RelayCommand NavigatedToCommand { get; set; }

		public Model.Pin Pin
		{
			get { return _pin; }
			private set { Set(() => Pin, ref _pin, value); }
		}

		public ObservableCollection<Model.Pin> Pins { get; private set; }

		public RelayCommand PinTapCommand { get; private set; }

		public RelayCommand RemovedFromJournalCommand { get; set; }

		public RelayCommand SaveCommand { get; private set; }

		public TripViewModel TripViewModel
		{
			get { return SimpleIoc.Default.GetInstance<TripViewModel>(); }
		}

		public Waypoint Waypoint
		{
			get { return TripViewModel.SelectedWaypoint; }
		}

		private string Body()
		{
			string format;

			// One MapLink value selects the first template, with zoom 16 and the URL-encoded
			// Location text as the title. Every other value uses the second template, with zoom
			// 19.
			if (Settings.MapLink == MapLink.Nokia)
			{
				format = "http://here.com/map={0},{1},16/title=" + System.Net.HttpUtility.UrlEncode(AppResources.Location);
			}
			else
			{
				format = "http://maps.google.com/?q={0},{1}&z=19";
			}

			// Invariant culture keeps a decimal point in the coordinates, for example 48.2 rather
			// than 48,2 under a comma locale, which would break the query.
			string link = String.Format(CultureInfo.InvariantCulture, format, Waypoint.Latitude,
																			  Waypoint.Longitude);

			var sb = new StringBuilder();
			sb.AppendLine(link);

			return sb.ToString();
		}

		private void Delete(Waypoint waypoint)
		{
			Messenger.Default.Send(waypoint, "Delete");
			navigation.GoBack();
		}

		private void Email()
		{
			var task = new EmailComposeTask();
			task.Subject = AppResources.Gps;
			task.Body = Body();
			task.Show();
		}

		private void Init()
		{
			lengthConverter = new LengthConverter();
		}

		private void InitCommands()
		{
			NavigatedToCommand = new RelayCommand(InitWaypoint);

			RemovedFromJournalCommand = new RelayCommand(RemovedFromJournal);

			DeleteCommand = new RelayCommand(() => DialogMessage(AppResources.Waypoint,
															     AppResources.DeleteWaypointConfirm,
																 Waypoint, Delete), () => DeleteCanExecute);
			SaveCommand = new RelayCommand(Save);

			EmailTapCommand = new RelayCommand(Email);
			MessageTapCommand = new RelayCommand(Sms);
			PinTapCommand = new RelayCommand(PinTap);
		}

		private void InitWaypoint()
		{
			// Only an empty Pin is loaded from the waypoint, so a marker received through Update
			// while picking is not overwritten on return.
			if (Pin == null)
			{
				Pin = Waypoint.Pin;
			}
		}

		private void PinTap()
		{
			navigation.NavigateTo("/View/Pin/PinsView.xaml", false);
		}

		private void RegisterMessenger()
		{
			Messenger.Default.Register<Model.Pin>(this, "Update", pin =>
			{
				Pin = pin;
			});
		}

		private void RemovedFromJournal()
		{
			// Clearing Pin lets the next visit reload the marker of whichever stop is selected at
			// that time.
			Pin = null;
		}

		private void Save()
		{
			// The Pin is sent without a token, so it reaches only recipients registered for Pin
			// with no token.
			Messenger.Default.Send(Pin);
			navigation.GoBack();
		}

		private void Sms()
		{
			var task = new SmsComposeTask();
			task.Body = Body();
			task.Show();
		}
	}
}
