/*
 * Form for a new planned route. NavigatedTo creates a Navigation when none exists. Save titles it
 * from the start and end cities, copies in the waypoints, and sends it as an "Add" message. It
 * then resets the form so the next visit begins empty.
 */
using System;
using CarTracking.Services;
using GalaSoft.MvvmLight.Messaging;

namespace CarTracking.ViewModel.Navigation
{
	public class NewNavigationViewModel : NavigationFormViewModel
	{
		public NewNavigationViewModel( INavigationService navigationService, DatabaseService dbService, SettingsService settingsService )
			: base( navigationService, dbService, settingsService )
		{
		}

		protected override void NavigatedTo()
		{
			base.NavigatedTo();

			if( Navigation == null )
				Navigation = new CarTracking.Model.Navigation();
		}

		protected override void Save()
		{
			// For example "Paris - Lyon". Both locations, including their address information,
			// must be set, or this throws.
			string navigationTitle = string.Format( "{0} - {1}",
				FromLocation.Information.Address.City,
				ToLocation.Information.Address.City );
			Navigation.Title = navigationTitle;
			// The waypoints are copied before the Clear below, so the sent Navigation keeps them.
			Navigation.Waypoints.AddRange( Waypoints );

			Messenger.Default.Send( new NotificationMessage<CarTracking.Model.Navigation>( Navigation, "Add" ) );

			FromLocation = null;
			ToLocation = null;
			ClearRoute();
			Waypoints.Clear();
			Navigation = null;

			navigation.GoBack();
		}
	}
}
