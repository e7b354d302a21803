/*
 * Privacy policy page that builds its application bar in code, showing one OK button that runs the
 * view model's OkCommand only when IsPrivacyPolicy is false.
 */
using System;
using Microsoft.Phone.Shell;
using CarTracking.Resources;
using CarTracking.ViewModel;

namespace CarTracking.View
{
	public partial class PrivacyPolicyView : ViewBase
	{
		ApplicationBarIconButton ok;
		PrivacyPolicyViewModel vm;

		public PrivacyPolicyView()
		{
			InitializeComponent();

			// The DataContext must hold a PrivacyPolicyViewModel once InitializeComponent returns,
			// or the cast throws.
			vm = (PrivacyPolicyViewModel)DataContext;

			if (!vm.IsPrivacyPolicy)
			{
				InitAppBar();
			}
		}

		private void InitAppBar()
		{
			ok = new ApplicationBarIconButton
			{
				IconUri = new Uri(@"/Icons/check.png", UriKind.Relative),
				Text = AppResources.Ok,
			};
			// OkCommand is run with a null parameter.
			ok.Click += (s, e) => vm.OkCommand.Execute(null);

			ApplicationBar = new ApplicationBar();
			ApplicationBar.Buttons.Add(ok);
		}
	}
}
