/*
 * Folder browser page for the cloud drive. When it is opened without a saveButton query key, it
 * removes the second app bar button and the only menu item.
 */
using CarTracking.ViewModel.SkyDrive;
using GalaSoft.MvvmLight.Command;
using Microsoft.Phone.Shell;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace CarTracking.View.SkyDrive
{
    public partial class FoldersView : ViewBase
    {
        public FoldersView()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            if (!NavigationContext.QueryString.ContainsKey("saveButton"))
            {
                // The count checks stop a second removal when the page is revisited with its bar
                // already trimmed: three buttons become two on the first visit and stay at two
                // afterwards.
                if (ApplicationBar.Buttons.Count == 3)
                {
                    ApplicationBar.Buttons.RemoveAt(1);
                }
                if (ApplicationBar.MenuItems.Count == 1)
                {
                    ApplicationBar.MenuItems.RemoveAt(0);
                }
            }
        }
    }
}
