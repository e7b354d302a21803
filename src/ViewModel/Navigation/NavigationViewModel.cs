/*
 * Keeps the list of saved routes and writes each change through to the database. The list is
 * loaded asynchronously at creation. New and edited routes arrive as "Add" and "Update"
 * notifications, and Edit records SelectedNavigation before opening the edit page, which reads it
 * and later replies with "Update". Tapping a route sends it with the "Navigation" token and goes
 * back. Database errors are logged and not rethrown.
 */
using CarTracking.Logs;
using CarTracking.Model;
using CarTracking.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Linq;
using CarTracking.Resources;

namespace CarTracking.ViewModel.Navigation
{
    public class NavigationViewModel : ViewModelBaseEx
    {
        #region Fields

        private bool _commandsCanExecute;
        private ObservableCollection<Model.Navigation> _navigation;

        #endregion Fields

        public NavigationViewModel(INavigationService navigationService, DatabaseService dbService, SettingsService settingsService)
        {
            navigation = navigationService;
            db = dbService;
            InitCommands();
            InitNavigation();
            RegisterMessenger();
        }

        #region Properties

        public bool CommandsCanExecute
        {
            get
            {
                return _commandsCanExecute;
            }

            private set
            {
                Set(() => CommandsCanExecute, ref _commandsCanExecute, value);
            }
        }

        public RelayCommand<Model.Navigation> DeleteCommand { get; private set; }

        public RelayCommand<Model.Navigation> EditCommand { get; private set; }

        /// <summary>
        /// Null until InitNavigation finishes loading.
        /// </summary>
        public ObservableCollection<Model.Navigation> Navigation
        {
            get
            {
                return _navigation;
            }

            private set
            {
                Set(() => Navigation, ref _navigation, value);
            }
        }

        public RelayCommand<Model.Navigation> NavigationTapCommand { get; private set; }

        public RelayCommand NewCommand { get; private set; }

        /// <summary>
        /// Set by Edit and read by the edit page; Update writes into this object, so it must be set
        /// before an "Update" message arrives.
        /// </summary>
        public Model.Navigation SelectedNavigation { get; private set; }

        #endregion Properties

        #region Methods

        private void Add(Model.Navigation navigation)
        {
            try
            {
                // The list is changed before the database, so if saving throws, the new route
                // stays in the list and the error is only logged. Inserting at 0 puts the newest
                // route first.
                Navigation.Insert(0, navigation);
                db.Navigation.InsertOnSubmit(navigation);
                db.SubmitChanges(ConflictMode.ContinueOnConflict);
            }
            catch (Exception e)
            {
                Log.Write(e);
            }
        }

        private void Delete(Model.Navigation navigation)
        {
            // Announced before anything is removed; this view model receives its own message too,
            // but its switch ignores "Delete".
            Messenger.Default.Send(new NotificationMessage<Model.Navigation>(navigation, "Delete"));

            try
            {
                // Waypoint rows are queued for deletion together with the route, so one
                // SubmitChanges removes both.
                db.NavigationWaypoints.DeleteAllOnSubmit(navigation.Waypoints);
                this.Navigation.Remove(navigation);
                db.Navigation.DeleteOnSubmit(navigation);
                db.SubmitChanges(ConflictMode.ContinueOnConflict);
            }
            catch (Exception e)
            {
                Log.Write(e);
            }
        }

        private void Edit(Model.Navigation navigation)
        {
            SelectedNavigation = navigation;
            this.navigation.NavigateTo("/View/Navigation/EditNavigationView.xaml", false);
        }

        private void InitCommands()
        {
            NewCommand = new RelayCommand(
                () =>
                {
                    this.navigation.NavigateTo("/View/Navigation/NewNavigationView.xaml", false);
                });

            EditCommand = new RelayCommand<Model.Navigation>(Edit);

            DeleteCommand = new RelayCommand<Model.Navigation>(n =>
            {
                // Delete is passed to DialogMessage with the route and the confirmation text
                // rather than called directly.
                DialogMessage(AppResources.Navigation, AppResources.DeleteNavigationConfirm,
                                      n, Delete);
            });

            NavigationTapCommand = new RelayCommand<Model.Navigation>(NavigationTap);
        }

        private async void InitNavigation()
        {
            var navigation = await db.GetNavigationAsync();
            // Replaces the whole collection, which raises a property change for Navigation.
            Navigation = new ObservableCollection<Model.Navigation>(navigation);
        }

        private void NavigationTap(Model.Navigation navigation)
        {
            // The "Navigation" token limits delivery to receivers registered with that token.
            Messenger.Default.Send(navigation, "Navigation");
            this.navigation.GoBack();
        }

        private void RegisterMessenger()
        {
            Messenger.Default.Register<NotificationMessage<Model.Navigation>>(this,
                msg =>
                {
                    // Only "Add" and "Update" are handled; any other notification is ignored.
                    switch (msg.Notification)
                    {
                        case "Add":
                            Add(msg.Content);
                            break;
                        case "Update":
                            Update(msg.Content);
                            break;
                    };                    
                });
        }

        private void Update(Model.Navigation navigation)
        {
            SelectedNavigation.Title = navigation.Title;
            SelectedNavigation.Optimization = navigation.Optimization;
            SelectedNavigation.Route = navigation.Route;

            try
            {
                // The old waypoint rows are queued for deletion, then the incoming waypoints are
                // assigned and queued for insert, and one SubmitChanges applies both.
                db.NavigationWaypoints.DeleteAllOnSubmit(SelectedNavigation.Waypoints);

                SelectedNavigation.Waypoints.Assign(navigation.Waypoints);

                db.NavigationWaypoints.InsertAllOnSubmit(SelectedNavigation.Waypoints);

                db.SubmitChanges(ConflictMode.ContinueOnConflict);
            }
            catch (Exception e)
            {
                Log.Write(e);
            }
        }

        #endregion Methods
    }
}
