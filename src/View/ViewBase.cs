/*
 * Base page that turns page lifecycle events into bindable commands and shows MVVM Light dialog
 * messages while the page is current. On arrival it runs NavigatedTo and then subscribes to
 * DialogMessage; on leaving it runs NavigatedFrom and then unsubscribes. Subclasses that override
 * the messenger hooks must call the base method to keep dialogs working. It also gives derived
 * pages two text box helpers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Phone.Controls;

namespace CarTracking.View
{
	public class ViewBase : PhoneApplicationPage
	{
        public static readonly DependencyProperty NavigatedFromProperty = DependencyProperty.Register("NavigatedFrom", typeof(ICommand), typeof(ViewBase), null);
        public ICommand NavigatedFrom
        {
            get { return (ICommand)GetValue(NavigatedFromProperty); }
            set { SetValue(NavigatedFromProperty, value); }
        }

        public static readonly DependencyProperty NavigatedToProperty = DependencyProperty.Register("NavigatedTo", typeof(ICommand), typeof(ViewBase), null);
        public ICommand NavigatedTo
        {
            get { return (ICommand)GetValue(NavigatedToProperty); }
            set { SetValue(NavigatedToProperty, value); }
        }

        public static readonly DependencyProperty RemovedFromJournalProperty = DependencyProperty.Register("RemovedFromJournal", typeof(ICommand), typeof(ViewBase), null);
        public ICommand RemovedFromJournal
        {
            get { return (ICommand)GetValue(RemovedFromJournalProperty); }
            set { SetValue(RemovedFromJournalProperty, value); }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // Each command is optional and receives null as its parameter; CanExecute is not
            // checked before Execute.
            if (NavigatedFrom != null)
            {
                NavigatedFrom.Execute(null);
            }

            // This pairs with the subscription in OnNavigatedTo, so a page that is no longer
            // current gets no dialog messages.
            UnregisterMessenger();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            if (NavigatedTo != null)
            {
                NavigatedTo.Execute(null);
            }

            RegisterMessenger();
        }

        protected override void OnRemovedFromJournal(JournalEntryRemovedEventArgs e)
        {
            base.OnRemovedFromJournal(e);

            if (RemovedFromJournal != null)
            {
                RemovedFromJournal.Execute(null);
            }
        }
        
        protected virtual void RegisterMessenger()
        {
            Messenger.Default.Register<GalaSoft.MvvmLight.Messaging.DialogMessage>(this, ShowMessageBox);
        }

        /// <summary>
        /// Focus comes first, then the selection runs from index 0 over the whole text; with empty
        /// text the selection has length 0.
        /// </summary>
        protected void SetSelection(TextBox textBox)
        {
            textBox.Focus();
            textBox.SelectionStart = 0;
            textBox.SelectionLength = textBox.Text.Length;
        }

        private void ShowMessageBox(GalaSoft.MvvmLight.Messaging.DialogMessage msg)
        {
            // MessageBox.Show blocks until the user answers and returns the button pressed, and
            // ProcessCallback hands that result to the callback the sender attached.
            var result = MessageBox.Show(msg.Content, msg.Caption, msg.Button);

            msg.ProcessCallback(result);
        }

        protected virtual void UnregisterMessenger()
        {
            Messenger.Default.Unregister<GalaSoft.MvvmLight.Messaging.DialogMessage>(this);
        }

        /// <summary>
        /// The box's Text must have a binding. This call pushes the current text to the source at
        /// once instead of waiting for the binding's own update point.
        /// </summary>
        protected void UpdateSource(TextBox textBox)
        {
            textBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }
    }
}
