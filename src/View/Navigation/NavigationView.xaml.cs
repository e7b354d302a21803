/*
 * Code-behind for the route list page; it only loads its XAML.
 */
using CarTracking.ViewModel;
using CarTracking.ViewModel.Navigation;
using Microsoft.Phone.Shell;

namespace CarTracking.View.Navigation
{
	public partial class NavigationView : ViewBase
	{
		public NavigationView()
		{
			InitializeComponent();
		}
	}
}
