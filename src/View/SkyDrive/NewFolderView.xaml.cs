/*
 * Code-behind for the new folder page. On load, the name box gets the default folder name, takes
 * focus and selects its text. On save, the name is trimmed and pushed to its binding source.
 */
using CarTracking.Resources;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CarTracking.View.SkyDrive
{
    public partial class NewFolderView : ViewBase
    {
        public NewFolderView()
        {
            InitializeComponent();
        }

        private void NameGotFocus(object sender, RoutedEventArgs e)
        {
            SetSelection((TextBox)sender);
        }

        private void SaveClick(object sender, EventArgs e)
        {
            // The name is trimmed before UpdateSource, so the source gets "Trips" for " Trips ".
            name.Text = name.Text.Trim();
            UpdateSource(name);
        }

        private void ViewLoaded(object sender, RoutedEventArgs e)
        {
            name.Text = AppResources.NewFolder;
            name.Focus();
            SetSelection(name);
        }
    }
}
