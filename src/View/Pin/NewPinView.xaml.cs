/*
 * Page for adding a pin that passes the title box of its pin form to PinBase once the box loads.
 * Saving is left to the base class.
 */
using System;
using System.Windows;
using CarTracking.ViewModel;
using CarTracking.ViewModel.Pin;

namespace CarTracking.View.Pin
{
	public partial class NewPinView : PinBase
	{
		public NewPinView()
		{
			InitializeComponent();

			pin.title.Loaded += delegate { TitleLoaded(pin.title); };
		}

		protected override void SaveClick(object sender, EventArgs e)
		{
			base.SaveClick(sender, e);
		}
	}
}
