/*
 * Code-behind for the settings page, built around a pivot. A pivotIndex query value picks the
 * opening item, and index 3 also locks the pivot, matching what SkyDriveStateCompleted does.
 * StandardStateCompleted goes back to item 0 and unlocks it. Session changes from the sign-in
 * button go to the view model's command. Text boxes select their text on focus, and Enter moves
 * focus to the page.
 */
using CarTracking.Extensions;
using CarTracking.Resources;
using CarTracking.ViewModel;
using GalaSoft.MvvmLight.Command;
using Microsoft.Live.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace CarTracking.View
{
    public partial class SettingsView : ViewBase
    {
        public SettingsView()
        {
            InitializeComponent();
        }

        private void ControlGotFocus(object sender, RoutedEventArgs e)
        {
            SetSelection((TextBox)sender);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            if (NavigationContext.QueryString.ContainsKey("pivotIndex"))
            {
                int pivotIndex = 0;
                // TryParse sets pivotIndex to 0 when parsing fails, so "?pivotIndex=abc" opens the
                // first item.
                int.TryParse(NavigationContext.QueryString["pivotIndex"], out pivotIndex);

                pivot.SelectedIndex = pivotIndex;

                // Arriving straight at item 3 locks the pivot, just as the state transition does.
                if (pivotIndex == 3)
                {
                    pivot.IsLocked = true;
                }
            }
        }

        private void SignInButtonSessionChanged(object sender, LiveConnectSessionChangedEventArgs e)
        {
            ((SettingsViewModel)DataContext).SessionChangedCommand.Execute(e);
        }

        private void SkyDriveStateCompleted(object sender, EventArgs e)
        {
            pivot.SelectedIndex = 3;
            pivot.IsLocked = true;
        }

        private void StandardStateCompleted(object sender, EventArgs e)
        {
            pivot.SelectedIndex = 0;
            pivot.IsLocked = false;
        }

        private void TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Focusing the page takes focus away from the text box.
                Focus();
            }
        }
    }
}
