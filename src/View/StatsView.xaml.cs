/*
 * Code-behind for the statistics page; it only loads its XAML.
 */
using CarTracking.ViewModel;
using Microsoft.Phone.Shell;

namespace CarTracking.View
{
	public partial class StatsView : ViewBase
	{
		public StatsView()
		{
			InitializeComponent();
		}
	}
}
