/*
 * Create form for a new trip. A Trip is made on first navigation and kept while the user visits
 * sub-pages. On save it is handed off with the Add notification, after which the form starts empty
 * again.
 */
using CarTracking.Services;
using GalaSoft.MvvmLight.Messaging;
using System;

namespace CarTracking.ViewModel.Trip
{
	public class NewTripViewModel : TripFormViewModel
	{
		public NewTripViewModel(INavigationService navigationService, DatabaseService dbService,
                                SettingsService settingsService) :
			base(navigationService, dbService, settingsService)
		{
		}

		protected override void NavigatedTo()
		{
			base.NavigatedTo();

			// Creating only when null keeps entered values when returning from a sub-page. Save
			// nulls Trip so that the next visit starts fresh.
			if (Trip == null)
			{
				InitTrip();
			}
		}

		protected override void RemovedFromJournal()
		{
			base.RemovedFromJournal();

			if (Trip != null)
			{
				ResetValues();
			}
		}

		private void ResetValues()
		{
			Trip.Navigation = null;
			Trip.Type = Common.TripType.Private;
			Trip.Car = null;
			Trip.Icon = Common.Icon.Default;
			Title = String.Empty;
			FuelPrice = 0;
		}

		protected override void Save()
		{
            Trip.Created = DateTime.UtcNow;
			// Unhooked before handoff, so the form stops reacting to changes on the trip now held
			// by receivers of Add.
			Trip.PropertyChanged -= TripPropertyChanged;

            Messenger.Default.Send(new NotificationMessage<global::CarTracking.Model.Trip>(Trip, "Add"));

            Trip = null;
			// The backing fields are cleared directly, so no change notification is raised for
			// Title or FuelPrice.
			_title = String.Empty;
			_fuelPrice = 0;
			navigation.NavigateTo("/View/Trip/TripView.xaml", true);
		}
	}
}
