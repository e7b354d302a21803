/*
 * Code-behind for the new trip page, set up the same way as the edit page. TripBase handlers run
 * when the title and fuel price fields load, and saving is left to the base class.
 */
using CarTracking.Extensions;
using CarTracking.Resources;
using CarTracking.SkyDrive;
using CarTracking.Units;
using CarTracking.ViewModel;
using CarTracking.ViewModel.Trip;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Phone.Shell;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CarTracking.View.Trip
{
    public partial class NewTripView : TripBase
    {
        public NewTripView()
        {
            InitializeComponent();
            // The handler waits for the Loaded event instead of running in the constructor, so it
            // acts on a control that is already part of the page.
            trip.title.Loaded += (s, e) => TitleLoaded(trip.title);
            trip.fuelPrice.Loaded += (s, e) => FuelPriceLoaded(trip.fuelPrice);
        }

        protected override void SaveClick(object sender, EventArgs e)
        {
            base.SaveClick(sender, e);
        }
    }
}
