/*
 * Add form that creates its Pin lazily on navigation. On save it hands the Pin to PinsViewModel as
 * an "Add" message, then drops it so the next visit starts with a fresh Pin.
 */
using CarTracking.Model;
using CarTracking.Services;
using GalaSoft.MvvmLight.Messaging;

namespace CarTracking.ViewModel.Pin
{
	public class NewPinViewModel : PinFormViewModel
	{
		public NewPinViewModel( INavigationService navigationService )
			: base( navigationService )
		{
		}

		protected override void NavigatedTo()
		{
			if( Pin == null )
				InitPin();
		}

		protected override void Save()
		{
            // Detached first, so the handed-over pin no longer triggers this form's Save
            // re-evaluation.
            Pin.PropertyChanged -= PinPropertyChanged;

			Messenger.Default.Send( new NotificationMessage<CarTracking.Model.Pin>( Pin, "Add" ) );

			Pin = null;

			navigation.GoBack();
		}
	}
}
