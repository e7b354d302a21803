/*
 * Code-behind for the trip editing page. After the XAML tree is built, the title and fuel price
 * fields' Loaded events are handed to TripBase handlers, and saving goes straight to the base
 * class.
 */
using CarTracking.Extensions;
using CarTracking.Units;
using CarTracking.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Phone.Shell;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CarTracking.View.Trip
{
    public partial class EditTripView : TripBase
    {
        public EditTripView()
        {
            InitializeComponent();
            // Each lambda passes the control itself rather than the sender, so the handler runs
            // only once that control has loaded.
            trip.title.Loaded += (s, e) => TitleLoaded(trip.title);
            trip.fuelPrice.Loaded += (s, e) => FuelPriceLoaded(trip.fuelPrice);
        }

        protected override void SaveClick(object sender, EventArgs e)
        {
            base.SaveClick(sender, e);
        }
    }
}
