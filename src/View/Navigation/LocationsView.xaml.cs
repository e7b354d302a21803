/*
 * Code-behind for the saved locations page; it only loads its XAML.
 */
using CarTracking.ViewModel;
using CarTracking.ViewModel.Navigation;
using Microsoft.Phone.Shell;

namespace CarTracking.View.Navigation
{
	public partial class LocationsView : ViewBase
	{
		public LocationsView()
		{
			InitializeComponent();
		}
	}
}
