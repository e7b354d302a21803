/*
 * Holds a folder name bound from the page and, on save, broadcasts it as a string message tagged
 * "NewFolder", then navigates back. The constructor creates SaveCommand so it exists before the
 * view binds.
 */
using CarTracking.Services;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace CarTracking.ViewModel.SkyDrive
{
    public class NewFolderViewModel : ViewModelBaseEx
    {
        #region Constructors
        public NewFolderViewModel(INavigationService navigationService)
        {
            navigation = navigationService;

            InitCommands();
        }
        #endregion

        #region Properties
        public string FolderName
        {
            get;
            set;
        }
        #endregion

        #region Commands
        public RelayCommand SaveCommand
        {
            get;
            private set;
        }

        private void InitCommands()
        {
            SaveCommand = new RelayCommand(Save);
        }
        #endregion

        #region Methods
        private void Save()
        {
            // Only string recipients registered with the "NewFolder" token get this; an empty or
            // unset name is sent unchanged.
            Messenger.Default.Send<string>(FolderName, "NewFolder");

            navigation.GoBack();
        }
        #endregion
    }
}
