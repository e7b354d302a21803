/*
 * Code-behind for the pin list page; it only loads its XAML.
 */
using CarTracking.ViewModel;
using CarTracking.ViewModel.Pin;
using Microsoft.Phone.Shell;

namespace CarTracking.View.Pin
{
	public partial class PinsView : ViewBase
	{
		public PinsView()
		{
			InitializeComponent();
		}
	}
}
