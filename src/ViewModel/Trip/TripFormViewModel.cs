/*
 * Base for the trip add and edit forms. It holds a Trip and shows the fuel price in the user's
 * unit, while storing it in Trip in metric. The car, route and icon chosen on other pages arrive
 * through messenger tokens. Registration happens in the constructor and again on NavigatedTo if
 * RemovedFromJournal has dropped it. Subclasses must call InitTrip before anything touches Trip.
 * Save is enabled only when there is a title, a car and a positive fuel price.
 */
using System;
using System.Collections.ObjectModel;
using CarTracking.Common;
using CarTracking.Model;
using CarTracking.Services;
using CarTracking.Units;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using CarTracking.Resources;

namespace CarTracking.ViewModel.Trip
{
	public abstract class TripFormViewModel : ViewModelBaseEx
	{
		/// <summary>
		/// Holds the value in the currently selected unit. Trip.FuelPrice holds the metric value.
		/// </summary>
		protected double _fuelPrice;
		protected FuelPriceConverter fuelPriceConverter;
		protected string _title;

		protected abstract void Save();

		public TripFormViewModel( INavigationService navigationService, DatabaseService dbService, SettingsService settingsService )
		{
			navigation = navigationService;
			db = dbService;
			Settings = settingsService;

			Init();
			InitCommands();
			InitTypes();
			RegisterMessenger();
		}

		public RelayCommand CarTapCommand { get; private set; }
		public double FuelPrice
		{
			get { return _fuelPrice; }
			set 
			{
				// Clamped to 1..100 in the display unit before conversion: 0.5 becomes 1, and 250
				// becomes 100.
				_fuelPrice = value < Model.Trip.MinFuelPrice ? Model.Trip.MinFuelPrice : value > Model.Trip.MaxFuelPrice ? Model.Trip.MaxFuelPrice : value;
				RaisePropertyChanged( () => FuelPrice );
				// Stored in metric and rounded to 5 decimals. Trip must already exist.
				Trip.FuelPrice = Math.Round( fuelPriceConverter.ConvertToMetric( _fuelPrice, Settings.Unit ), 5 );
			}
		}
		public string FuelPriceUnit { get { return fuelPriceConverter.GetUnitName( Settings.Unit ); } }
		public RelayCommand IconTapCommand { get; private set; }
		public RelayCommand NavigatedToCommand { get; private set; }
		public RelayCommand NavigationTapCommand { get; protected set; }
		public RelayCommand RemovedFromJournalCommand { get; private set; }
		public RelayCommand SaveCommand { get; private set; }

		public bool SaveCanExecute
		{
			get
			{
				return Trip != null && !string.IsNullOrWhiteSpace( Trip.Title ) &&
						Trip.Car != null && Trip.FuelPrice > 0;
			}
		}

		public string Title
		{
			get { return _title; }
			// Trip.Title is written only when Set reports a change.
			set { if( Set( () => Title, ref _title, value ) ) Trip.Title = value; }
		}

		public CarTracking.Model.Trip Trip { get; protected set; }
		public ObservableCollection<TripType> Types { get; private set; }

		private void DeleteCar( Model.Car car ) 
		{ 
			// Clears the car only when the deleted one is the trip's car. Save then stays
			// unavailable until another car is chosen.
			if( Trip.Car == car ) 
				Trip.Car = null;
		}

		private void DeleteNavigation( CarTracking.Model.Navigation navigation ) 
		{
			if( Trip.Navigation == navigation ) 
				Trip.Navigation = null; 
		}

		private void Init()
		{
			fuelPriceConverter = new FuelPriceConverter();
		}

		private void InitCommands()
		{
			NavigatedToCommand = new RelayCommand( NavigatedTo );
			RemovedFromJournalCommand = new RelayCommand( RemovedFromJournal );

			CarTapCommand = new RelayCommand( () => navigation.NavigateTo( "/View/Car/CarsView.xaml", false ) );
			NavigationTapCommand = new RelayCommand( () => navigation.NavigateTo( "/View/Navigation/NavigationView.xaml", false ) );
			IconTapCommand = new RelayCommand( () => navigation.NavigateTo( "/View/IconsView.xaml", false ) );

			SaveCommand = new RelayCommand( Save, () => SaveCanExecute );
		}

		protected void InitTrip()
		{
			Trip = new CarTracking.Model.Trip();
			Trip.PropertyChanged += TripPropertyChanged;
		}

		private void InitTypes()
		{
			Types = new ObservableCollection<TripType>();
			// Produces one entry per TripType value, ordered by underlying value.
			foreach( TripType itemType in Enum.GetValues( typeof( TripType ) ) )
				Types.Add( itemType );
		}

		protected virtual void NavigatedTo()
		{
			// The flag prevents a second registration while the first one is still active.
			if( !isRegisteredMessenger )
				RegisterMessenger();
		}

		private void RegisterMessenger()
		{
			isRegisteredMessenger = true;

			// These tokens must match the ones used by the car, route and icon selection pages
			// when they send.
			Messenger.Default.Register<CarTracking.Model.Navigation>( this, "Navigation", SetNavigation );
			Messenger.Default.Register<Model.Car>( this, "SelectedCar", car => Trip.Car = car );
			Messenger.Default.Register<Icon>( this, "SelectedIcon", icon => Trip.Icon = icon );
			Messenger.Default.Register<PropertyChangedMessage<Unit>>( this, msg =>
			{
				// The stored metric price is re-expressed in the new unit. Going through the
				// setter clamps it to 1..100 in that unit and writes it back to Trip, rounded.
				FuelPrice = fuelPriceConverter.ConvertFromMetric( Trip.FuelPrice, msg.NewValue );
			} );
			Messenger.Default.Register<NotificationMessage<Model.Car>>( this, msg =>
			{
				if( msg.Notification == "Delete" )
					DeleteCar( msg.Content );
			} );
			Messenger.Default.Register<NotificationMessage<CarTracking.Model.Navigation>>( this, msg =>
			{
				if( msg.Notification == "Delete" )
					DeleteNavigation( msg.Content );
			} );
		}

		protected virtual void RemovedFromJournal()
		{
			// Unregistering stops this form reacting to selection, unit and delete messages once
			// its page has left the back stack.
			UnregisterMessenger();
		}

		private void SetNavigation( CarTracking.Model.Navigation navigation )
		{
			// The Title setter also writes Trip.Title, so picking a route replaces any typed title
			// with the route's title.
			Title = navigation.Title;
			Trip.Navigation = navigation;
		}

		private void SetTripTitle( string title )
		{
			// Fills in the title only when it is blank, so a typed title is kept.
			if( string.IsNullOrWhiteSpace( Trip.Title ) )
				Trip.Title = title;
		}

		protected void TripPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
		{
			SaveCommand.RaiseCanExecuteChanged();
		}

		private void UnregisterMessenger()
		{
			isRegisteredMessenger = false;
			// Unregister<T>(this) removes every registration of this recipient for that message
			// type, whatever its token.
			Messenger.Default.Unregister<CarTracking.Model.Navigation>( this );
			Messenger.Default.Unregister<Model.Car>( this );
			Messenger.Default.Unregister<Icon>( this );
			Messenger.Default.Unregister<PropertyChangedMessage<Unit>>( this );
			Messenger.Default.Unregister<NotificationMessage<Model.Car>>( this );
			Messenger.Default.Unregister<NotificationMessage<CarTracking.Model.Navigation>>( this );
		}
	}
}
