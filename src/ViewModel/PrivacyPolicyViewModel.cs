/*
 * Exposes whether the privacy policy has been accepted. On OK, it records acceptance in settings
 * and opens the main page.
 */
using CarTracking.Resources;
using CarTracking.Services;
using GalaSoft.MvvmLight.Command;

namespace CarTracking.ViewModel
{
	public class PrivacyPolicyViewModel : ViewModelBaseEx
	{
		public PrivacyPolicyViewModel( INavigationService navigationService, SettingsService settingsService )
		{
			navigation = navigationService;
			Settings = settingsService;

			InitCommands();
		}

		public bool IsPrivacyPolicy { get { return Settings.PrivacyPolicy; } }
		public RelayCommand OkCommand { get; private set; }

		private void InitCommands()
		{
			OkCommand = new RelayCommand( Ok );
		}

		private void Ok()
		{
			// The flag is stored before navigating, so it is already in place when the main page
			// loads.
			Settings.PrivacyPolicy = true;
			navigation.NavigateTo( "/MainPage.xaml", true );
        }
    }
}
