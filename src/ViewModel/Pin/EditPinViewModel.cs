/*
 * Edit form that, on its first navigation, copies the title and colour of PinsViewModel.EditedPin
 * into its own Pin. Save sends that copy as an "Update" message, and PinsViewModel applies it back
 * to EditedPin. The init flag stops later navigations from overwriting the user's edits until the
 * page leaves the back stack.
 */
using System.Linq;
using CarTracking.Extensions;
using CarTracking.Model;
using CarTracking.Services;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

namespace CarTracking.ViewModel.Pin
{
	public class EditPinViewModel : PinFormViewModel
	{
		public EditPinViewModel( INavigationService navigationService )
			: base( navigationService )
		{
			InitPin();
		}

		private bool init;

		private void InitValues()
		{
			if( init )
				return;

			CarTracking.Model.Pin itemPin = SimpleIoc.Default.GetInstance<PinsViewModel>().EditedPin;
			Pin.Title = itemPin.Title;
			// First throws if no listed colour matches the edited pin's colour.
			Color = AccentColorsExtensions.Colors.Where( c => c.Key == itemPin.Color ).First();

			init = true;
		}

		protected override void NavigatedTo()
		{
			InitValues();
		}

		protected override void RemovedFromJournal()
		{
			init = false;
		}

		protected override void Save()
		{
			// The copy is sent instead of EditedPin, so that PinsViewModel can compare the old
			// title with the new one.
			Messenger.Default.Send( new NotificationMessage<CarTracking.Model.Pin>( Pin, "Update" ) );

			navigation.GoBack();
		}
	}
}
