/*
 * Code-behind for the car list page; it only loads its XAML.
 */
using CarTracking.ViewModel;
using CarTracking.ViewModel.Car;
using Microsoft.Phone.Shell;

namespace CarTracking.View.Car
{
	public partial class CarsView : ViewBase
	{
		public CarsView()
		{
			InitializeComponent();
		}
	}
}
