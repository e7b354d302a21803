/*
 * Code-behind that only loads the page's XAML: a pivot with all trips, favourite trips, and stats
 * for today, the week and the month.
 */
using System.Windows;
using CarTracking.Extensions;
using Microsoft.Phone.Controls;
using CarTracking.Model;
using Microsoft.Phone.Shell;
using Microsoft.Live;
using CarTracking.View;

namespace CarTracking
{
    public partial class MainPage : ViewBase
    {
        // Constructor
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
