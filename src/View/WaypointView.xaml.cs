/*
 * Code-behind for the waypoint page; it only loads its XAML.
 */
using CarTracking.ViewModel;
using Microsoft.Phone.Shell;

namespace CarTracking.View
{
	public partial class WaypointView : ViewBase
	{
		public WaypointView()
		{
			InitializeComponent();
		}
	}
}
