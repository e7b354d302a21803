/*
 * Shared base for the pin add and edit forms. It holds the Pin being filled in and an accent
 * colour whose key is copied into that Pin. Its Save command is enabled only while the Pin has a
 * non-blank title. Subclasses supply NavigatedTo and Save, and must call InitPin before Color is
 * assigned, because the Color setter writes into Pin. InitPin also subscribes PinPropertyChanged,
 * so that title edits re-evaluate whether Save can run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CarTracking.Common;
using CarTracking.Extensions;
using CarTracking.Model;
using CarTracking.Resources;
using CarTracking.Services;
using GalaSoft.MvvmLight.Command;

namespace CarTracking.ViewModel.Pin
{
	public abstract class PinFormViewModel : ViewModelBaseEx
	{
		protected abstract void NavigatedTo();
		protected abstract void Save();

		public PinFormViewModel( INavigationService navigationService )
		{
			navigation = navigationService;

			InitCommands();
		}

		public KeyValuePair<AccentColor, System.Windows.Media.SolidColorBrush> Color 
		{
			get { return _color; }
			set 
			{
				// Pin.Color is updated only when Set reports an actual change, and Pin must
				// already exist at this point.
				if( Set( () => Color, ref _color, value ) )
					Pin.Color = value.Key;
			}
		}
		public RelayCommand NavigatedToCommand { get; private set; }
		public CarTracking.Model.Pin Pin { get; protected set; }
		public RelayCommand RemovedFromJournalCommand { get; private set; }
		public RelayCommand SaveCommand { get; private set; }

		public bool SaveCanExecute
		{
			get 
			{
				// A null Pin, or a title that is empty or whitespace such as "  ", disables Save.
				return Pin != null && !string.IsNullOrWhiteSpace( Pin.Title );
			}
		}

		private KeyValuePair<AccentColor, System.Windows.Media.SolidColorBrush> _color;

		protected virtual void InitCommands()
		{
			NavigatedToCommand = new RelayCommand( NavigatedTo );
			RemovedFromJournalCommand = new RelayCommand( RemovedFromJournal );
			// The command's CanExecute is re-queried only when RaiseCanExecuteChanged is called
			// from PinPropertyChanged.
			SaveCommand = new RelayCommand( Save, () => SaveCanExecute );
		}

		protected void InitPin()
		{
			Pin = new CarTracking.Model.Pin { Color = AccentColor.Black };
			Pin.PropertyChanged += PinPropertyChanged;
			// A new pin starts as Black. First throws if Colors has no Black entry.
			Color = AccentColorsExtensions.Colors.Where( c => c.Key == AccentColor.Black ).First();
		}

		protected void PinPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
		{
			SaveCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Empty by default. EditPinViewModel overrides this to reset its one-time initialisation.
		/// </summary>
		protected virtual void RemovedFromJournal()
		{
		}
	}
}
