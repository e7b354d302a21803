/*
 * Edits a saved route on a page of its own. When the page loads, it takes the optimization and
 * waypoints of the route chosen in NavigationViewModel, adds a copy of each through AddWaypoint and
 * runs the route calculation once. Saving sends the edited route as an "Update" notification,
 * which NavigationViewModel applies to its selected route, and then returns to the previous page.
 */
using System.Device.Location;
using CarTracking.Services;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Ioc;

namespace CarTracking.ViewModel.Navigation
{
    public class EditNavigationViewModel : NavigationFormViewModel
    {
        /// <summary>
        /// Set after the first load, so later Loaded calls, such as coming back to this page, keep
        /// the edits instead of reloading the route.
        /// </summary>
        private bool init;

        public EditNavigationViewModel(INavigationService navigationService, DatabaseService dbService, SettingsService settingsService)
            : base(navigationService, dbService, settingsService)
        {
            Navigation = new Model.Navigation();
        }

        void InitValues()
        {
            if (init)
                return;

            var n = SimpleIoc.Default.GetInstance<NavigationViewModel>().SelectedNavigation;

            Navigation.Optimization = n.Optimization;

            for (int i = 0; i < n.Waypoints.Count; i++)
            {
                AddWaypoint((GeoCoordinate)n.Waypoints[i], - 1);
            }

            CalculateRouteCommand.Execute(null);

            init = true;
        }

        protected override void Loaded()
        {
            base.Loaded();
            InitValues();
        }

        protected override void RemovedFromJournal()
        {
            base.RemovedFromJournal();
            FromLocation = null;
            ToLocation = null;
            Waypoints.Clear();
            Pins.Clear();
            // Resetting the flag makes the next visit load the newly selected route again.
            init = false;
        }

        protected override void Save()
        {
            // Update title
            string title = string.Format("{0} - {1}", FromLocation.Information.Address.City,
                ToLocation.Information.Address.City);

            Navigation.Title = title;

            Navigation.Waypoints.Assign(Waypoints);
            
            Messenger.Default.Send(
                new NotificationMessage<Model.Navigation>(Navigation, "Update"));

            navigation.GoBack();
        }


    }
}
