/*
 * Holds the list of found places for a picker page and returns the one that is tapped. On creation
 * it registers to receive a place list, and it also sends a message with the "Callback" token
 * whose action stores the list. Either a direct sender or a handler of that request can therefore
 * supply the places. Tapping a place sends that MapLocation through the Messenger and goes back.
 */
using CarTracking.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Phone.Maps.Services;
using System.Collections.Generic;

namespace CarTracking.ViewModel.Navigation
{
    public class LocationsViewModel : ViewModelBaseEx
    {
        public LocationsViewModel(INavigationService navigationService, DatabaseService dbService, SettingsService settingsService)
        {
            navigation = navigationService;
            InitCommands();
            RegisterMessenger();
        }

        public IList<MapLocation> Locations { get; private set; }

        public RelayCommand<MapLocation> LocationTapCommand { get; set; }

        private void InitCommands()
        {
            LocationTapCommand = new RelayCommand<MapLocation>(LocationTap);
        }

        private void LocationTap(MapLocation location)
        {
            // Sent as a plain MapLocation message with no token, so it reaches receivers
            // registered for that type without a token.
            Messenger.Default.Send(location);
            navigation.GoBack();
        }

        private void RegisterMessenger()
        {
            Messenger.Default.Register<IList<MapLocation>>(this,
                msg =>
                {
                    Locations = msg;
                });

            Messenger.Default.Send(new NotificationMessageAction<IList<MapLocation>>(
               string.Empty,
               data =>
               {
                   Locations = data;
               }), "Callback");

        }
    }
}
