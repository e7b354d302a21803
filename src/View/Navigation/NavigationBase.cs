/*
 * Base for the navigation page. It wires the two route text boxes and locks the pivot while the
 * map is full screen. While the page is shown, it applies map messages from the MVVM Light
 * messenger: route messages add or remove a MapRoute on mapBase, and centre messages move its
 * view. Derived pages must assign mapBase and pivotBase before these handlers run.
 */
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Maps.Controls;

namespace CarTracking.View.Navigation
{
	public class NavigationBase : ViewBase
	{
        private TextBox from;

        protected Map mapBase;

        protected Pivot pivotBase;
        
        private TextBox to;

        /// <summary>
        /// Keeps the box in the field named from and hooks its focus, text and Enter handlers.
        /// ToLoaded does the same with the field named to, so both boxes behave alike.
        /// </summary>
        protected void FromLoaded(TextBox from)
        {
            this.from = from;
            this.from.GotFocus += TextBoxGotFocus;
            this.from.TextChanged += TextBoxChanged;
            this.from.KeyDown += TextBoxKeyDown;
        }

        /// <summary>
        /// A locked pivot cannot change items by swipe until NormalscreenCompleted unlocks it.
        /// </summary>
        protected void FullscreenCompleted(object sender, System.EventArgs e)
        {
            pivotBase.IsLocked = true;
        }

        protected void NormalscreenCompleted(object sender, System.EventArgs e)
        {
            pivotBase.IsLocked = false;
        }
        
        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();

            // Only messages sent with the token "MapRoute" arrive here. "Add" and "Remove" act on
            // msg.Content, and any other notification is ignored.
            Messenger.Default.Register<NotificationMessage<MapRoute>>(this, "MapRoute", (msg) => 
            {
                switch (msg.Notification)
                {
                    case "Add":
                        mapBase.AddRoute(msg.Content);
                        break;
                    
                    case "Remove":
                        mapBase.RemoveRoute(msg.Content);
                        break;

                    default:
                        break;
                }
            });

            // Passes coordinate, zoom, course and animation to Map.SetView as centre, zoom level,
            // heading and animation kind.
            Messenger.Default.Register<Maps.MapCenter>(this, "MapCenter", (m) => 
            {
                mapBase.SetView(m.coordinate, m.zoom, m.course, m.animation);
            });
        }

        private void TextBoxChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // Pushes every keystroke to the source, so the view model sees the text as it is
            // typed.
            UpdateSource((TextBox)sender);
        }

        private void TextBoxGotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            SetSelection((TextBox)sender);
        }
        
        private void TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Focus();
            }
        }

        protected void ToLoaded(TextBox to)
        {
            this.to = to;
            this.to.GotFocus += TextBoxGotFocus;
            this.to.TextChanged += TextBoxChanged;
            this.to.KeyDown += TextBoxKeyDown;
        }
        
        protected override void UnregisterMessenger()
        {
            base.UnregisterMessenger();

            // Unregistering by type drops these handlers for every token, covering both
            // registrations above.
            Messenger.Default.Unregister<NotificationMessage<MapRoute>>(this);
            Messenger.Default.Unregister<Maps.MapCenter>(this);
        }
    }
}
