/*
 * Edit form for the trip selected in TripViewModel. It copies that trip's values into the form's
 * own Trip once, then sends the edited Trip with the Update token on save.
 */
using CarTracking.Services;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

namespace CarTracking.ViewModel.Trip
{
	public class EditTripViewModel : TripFormViewModel
	{
		/// <summary>
		/// Set once the values are copied, so navigating back from a sub-page keeps the user's
		/// edits. It is cleared when the page leaves the back stack, so the next edit reloads.
		/// </summary>
		private bool init;

		public EditTripViewModel(INavigationService navigationService, DatabaseService dbService,
                                 SettingsService settingsService) :
			base(navigationService, dbService, settingsService)
		{
			InitTrip();
		}

		public void InitValues()
		{
			if (init)
			{
				return;
			}

			global::CarTracking.Model.Trip trip = SimpleIoc.Default.GetInstance<TripViewModel>().Trip;

            Trip.Car = trip.Car;
			Trip.Icon = trip.Icon;
			Trip.Type = trip.Type;
			Trip.Navigation = trip.Navigation;

			Title = trip.Title;
			FuelPrice = fuelPriceConverter.ConvertFromMetric(trip.FuelPrice, Settings.Unit);

			init = true;
		}

		protected override void NavigatedTo()
		{
			base.NavigatedTo();
			InitValues();
		}

		protected override void RemovedFromJournal()
		{
			base.RemovedFromJournal();
			init = false;
		}

		protected override void Save()
		{
			Messenger.Default.Send(Trip, "Update");
			navigation.GoBack();
		}
	}
}
