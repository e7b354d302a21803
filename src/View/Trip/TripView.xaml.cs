/*
 * Code-behind for the trip page, which holds a pivot and a map. The map is driven through the MVVM
 * Light default messenger: route notifications add or remove a route, and MapCenter messages with
 * the "MapCenter" token move the view. The constructor registers for both messages, and
 * UnregisterMessenger removes those registrations. The fullscreen and normal-screen completion
 * handlers lock and unlock the pivot.
 */
using CarTracking.Extensions;
using CarTracking.Maps;
using CarTracking.Resources;
using CarTracking.ViewModel.Trip;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Phone.Maps.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;

namespace CarTracking.View.Trip
{
    public partial class TripView : ViewBase
    {
        public TripView()
        {
            InitializeComponent();
            RegisterMessenger();
        }

        private void FullscreenCompleted(object sender, EventArgs e)
        {
            // The pivot stays on its current item until NormalscreenCompleted unlocks it.
            pivot.IsLocked = true;
        }

        private void MapSetView(MapCenter data)
        {
            // Each MapCenter field maps to one SetView argument: coordinate, zoom, course as
            // heading, and animation kind.
            map.SetView(data.coordinate, data.zoom, data.course, data.animation);
        }

        private void NormalscreenCompleted(object sender, EventArgs e)
        {
            pivot.IsLocked = false;
        }

        private void RegisterMessenger()
        {
            // Reads route from message  
            Messenger.Default.Register<NotificationMessage<MapRoute>>(this, (msg) =>
            {
                // Any notification other than "Add" or "Remove" is ignored.
                switch (msg.Notification)
                {
                    case "Add":
                        map.AddRoute(msg.Content);
                        break;
                    case "Remove":
                        map.RemoveRoute(msg.Content);
                        break;
                }
            });

            // Sets map center from message
            Messenger.Default.Register<MapCenter>(this, "MapCenter", MapSetView);
        }

        private void UnregisterMessenger()
        {
            Messenger.Default.Unregister<NotificationMessage<MapRoute>>(this);
            // Unregister without a token drops this page's MapCenter handlers under every token,
            // including "MapCenter".
            Messenger.Default.Unregister<MapCenter>(this);
        }
    }
}
