/*
 * Lists every Icon enum value for picking, then hands the tapped one back through the messenger
 * with the SelectedIcon token before returning to the previous page.
 */
using CarTracking.Common;
using CarTracking.Services;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.ObjectModel;

namespace CarTracking.ViewModel
{
	public class IconsViewModel : ViewModelBaseEx
	{
		public IconsViewModel(INavigationService navigationService)
		{
			navigation = navigationService;
			InitCommands();
			InitIcons();
		}

		public ObservableCollection<Icon> Icons { get; private set; }

		public RelayCommand<Icon> SelectIconCommand { get; private set; }

		private void InitCommands()
		{
			SelectIconCommand = new RelayCommand<Icon>(SelectIcon);
		}

		private void InitIcons()
		{
			Icons = new ObservableCollection<Icon>();

			// Enum.GetValues yields the members in order of their underlying values, so the list
			// follows that order.
			foreach (Icon icon in Enum.GetValues(typeof(Icon)))
			{
				Icons.Add(icon);
			}
		}

		private void SelectIcon(Icon icon)
		{
			Messenger.Default.Send(icon, "SelectedIcon");
			navigation.GoBack();
		}
	}
}
