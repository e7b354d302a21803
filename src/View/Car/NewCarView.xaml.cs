/*
 * Page for adding a car, which passes the name and consumption boxes of its car form to CarBase
 * once each box loads.
 */
using System;
using System.Windows;
using CarTracking.ViewModel;
using CarTracking.ViewModel.Car;

namespace CarTracking.View.Car
{
	public partial class NewCarView : CarBase
	{
		public NewCarView()
		{
			InitializeComponent();

			// NameLoaded also gives the name box the first selection.
			car.name.Loaded += delegate { NameLoaded(car.name); };
			car.consumption.Loaded += delegate { ConsumptionLoaded(car.consumption); };
		}

		protected override void SaveClick(object sender, EventArgs e)
		{
			base.SaveClick(sender, e);
		}
	}
}
