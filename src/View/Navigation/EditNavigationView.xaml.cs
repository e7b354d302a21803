/*
 * Route editing page that gives NavigationBase its pivot, its map and the from and to text boxes
 * of its form. Its screen-mode handlers pass the call straight on to the base class.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Maps.Controls;
using Microsoft.Phone.Shell;
using CarTracking.Resources;
using CarTracking.ViewModel;
using CarTracking.ViewModel.Navigation;

namespace CarTracking.View.Navigation
{
	public partial class EditNavigationView : NavigationBase
	{
		public EditNavigationView()
		{
			InitializeComponent();

			// Stored in the base class right after InitializeComponent, before any loaded or
			// screen-mode handler can run.
			pivotBase = pivot;
			mapBase = map;

			// Each box is handed to the base class only once it has loaded.
			form.from.Loaded += delegate(object s, RoutedEventArgs e) { FromLoaded((TextBox)s); };
			form.to.Loaded += delegate(object s, RoutedEventArgs e) { ToLoaded((TextBox)s); };
		}

		protected void FullscreenCompleted(object sender, EventArgs e)
		{
			base.FullscreenCompleted(sender, e);
		}

		protected void NormalscreenCompleted(object sender, EventArgs e)
		{
			base.NormalscreenCompleted(sender, e);
		}
	}
}
