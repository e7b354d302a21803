/*
 * Lists stored pins and handles adding, editing, deleting and picking them. Pins loads lazily
 * through LoadedCommand, and a "Reload" message on the "Pins" token resets it to null so the next
 * load re-queries the database. The form view models send NotificationMessage<Pin> with "Add" or
 * "Update". Edit stores EditedPin for EditPinViewModel to read before navigating. Tapping a pin
 * sends that pin on the "Update" token and goes back, for whichever page asked for a pin.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CarTracking.Logs;
using CarTracking.Model;
using CarTracking.Resources;
using CarTracking.Services;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace CarTracking.ViewModel.Pin
{
	public class PinsViewModel : ViewModelBaseEx
	{
		public PinsViewModel( INavigationService navigationService, DatabaseService dbService )
		{
			navigation = navigationService;
			db = dbService;

			InitCommands();
			RegisterMessenger();
		}

		public RelayCommand<CarTracking.Model.Pin> DeleteCommand { get; private set; }
		public RelayCommand<CarTracking.Model.Pin> EditCommand { get; private set; }
		public CarTracking.Model.Pin EditedPin { get; private set; }
		public RelayCommand NewCommand { get; private set; }
		public ObservableCollection<CarTracking.Model.Pin> Pins { get; private set; }
		public RelayCommand<CarTracking.Model.Pin> PinTapCommand { get; private set; }
		public RelayCommand LoadedCommand { get; private set; }

		private void Add( CarTracking.Model.Pin pin, bool dialogMessage = false )
		{
			// Duplicates are decided by the Pin type's equality. A duplicate is never inserted,
			// and the dialog appears only when the caller asks for it, as the add-message handler
			// does.
			if( Pins.Contains( pin ) )
			{
				if( dialogMessage )
					DialogMessage( pin.Title, AppResources.PinTitleExists );
				return;
			}

			// The list is updated before the database. A failed insert is logged, not rethrown.
			Pins.Add( pin );

			try
			{
				db.Pins.InsertOnSubmit( pin );
				// ContinueOnConflict makes LINQ to SQL attempt every pending change and report
				// conflicts together, instead of stopping at the first one.
				db.SubmitChanges( System.Data.Linq.ConflictMode.ContinueOnConflict );
			}
			catch( System.Exception e )
			{
				Log.Write( e );
			}
		}

		private void Edit( CarTracking.Model.Pin pin )
		{
			EditedPin = pin;
			navigation.NavigateTo( "/View/Pin/EditPinView.xaml", false );
		}

		private void Delete( CarTracking.Model.Pin pin )
		{
            // A pin that IsPinUsed reports as in use is kept, and the dialog explains why.
            if( db.IsPinUsed( pin.Id ) )
            {
                DialogMessage( pin.Title, AppResources.PinIsUsed );
                return;
            }

			Pins.Remove( pin );

			try
			{
				db.Pins.DeleteOnSubmit( pin );
				db.SubmitChanges( System.Data.Linq.ConflictMode.ContinueOnConflict );
			}
			catch( System.Exception e )
			{
				Log.Write( e );
			}
		}

		private void InitCommands()
		{
			LoadedCommand = new RelayCommand( Loaded );
			// Deleting goes through a confirmation dialog that is given the pin and the Delete
			// method.
			DeleteCommand = new RelayCommand<CarTracking.Model.Pin>( 
				p => DialogMessage( p.Title, AppResources.DeletePinConfirm, p, Delete ),
				p => p != null && p.Id > 3 );
			EditCommand = new RelayCommand<CarTracking.Model.Pin>( Edit, p => p != null && p.Id > 3 );
			NewCommand = new RelayCommand( () => navigation.NavigateTo( "/View/Pin/NewPinView.xaml", false ) );
			PinTapCommand = new RelayCommand<CarTracking.Model.Pin>( PinTap );
		}

		private async Task InitPinsAsync()
		{
			IList<CarTracking.Model.Pin> itemPins = await db.GetPinsAsync();
			// The collection is replaced rather than refilled, so the explicit
			// RaisePropertyChanged is what lets bindings see the new instance.
			Pins = new ObservableCollection<CarTracking.Model.Pin>( itemPins );
			RaisePropertyChanged( () => Pins );
		}

		private async void Loaded()
		{
			SetProgressBar( AppResources.Loading );

			// Pins is null on the first load and after a Reload message. Otherwise the loaded list
			// is reused.
			if( Pins == null )
				await InitPinsAsync();

			ResetProgressBar();
		}

		private void PinTap( CarTracking.Model.Pin pin )
		{
			// The raw Pin is sent, not a NotificationMessage<Pin>, so this does not reach the
			// Update handler registered below.
			Messenger.Default.Send<CarTracking.Model.Pin>( pin, "Update" );

			navigation.GoBack();
		}

		private void RegisterMessenger()
		{
			Messenger.Default.Register<NotificationMessage<CarTracking.Model.Pin>>( this, msg =>
			{
				switch( msg.Notification )
				{
					case "Add":
						Add( msg.Content, true );
						break;
					case "Update":
						Update( msg.Content );
						break;
				}
			} );

			// Only messages sent with the "Pins" token reach this handler.
			Messenger.Default.Register<NotificationMessage>( this, "Pins", msg => 
			{
				if( msg.Notification == "Reload" )
					Pins = null;
			} );
		}

		private void Update( CarTracking.Model.Pin pin )
		{
			// The duplicate check runs only when the title changed. For example, renaming "Home"
			// to "Work" while Contains reports a match is rejected. EditedPin must have been set
			// by Edit first.
			if( EditedPin.Title != pin.Title && Pins.Contains( pin ) )
			{
				DialogMessage( pin.Title, AppResources.PinTitleExists );
				return;
			}

			// EditedPin is changed in place and written at once.
			EditedPin.Title = pin.Title;
			EditedPin.Color = pin.Color;
			db.SubmitChanges( System.Data.Linq.ConflictMode.ContinueOnConflict );
		}
	}
}
