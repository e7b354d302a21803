// Stand-in for the phone's page frame: navigates for real over page addresses (the pages themselves are
// hosted by stubs/Phone), keeps the back stack and raises the frame's navigation events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : FrameworkElement
    {
        private readonly Stack<JournalEntry> backStack = new Stack<JournalEntry>();

        public bool CanGoBack => backStack.Count > 0;

        public JournalEntry Current { get; private set; }

        public event EventHandler<JournalEntryRemovedEventArgs> JournalEntryRemoved;

        public event NavigatedEventHandler Navigated;

        public event NavigatingCancelEventHandler Navigating;

        public event NavigationFailedEventHandler NavigationFailed;

        /// <summary>
        /// With an empty back stack this returns without doing anything, where the phone's frame
        /// throws InvalidOperationException.
        /// </summary>
        public void GoBack()
        {
            if (!CanGoBack || !Raise(backStack.Peek().Source, NavigationMode.Back)) return;
            var left = Current;
            Current = backStack.Pop();
            Navigated?.Invoke(this, new NavigationEventArgs(Current.Source, NavigationMode.Back));
            JournalEntryRemoved?.Invoke(this, new JournalEntryRemovedEventArgs(left));
        }

        public bool Navigate(Uri source)
        {
            try
            {
                if (!Raise(source, NavigationMode.New)) return false;
            }
            catch (Exception e)
            {
                var failed = new NavigationFailedEventArgs(source, e);
                NavigationFailed?.Invoke(this, failed);
                if (!failed.Handled) throw;
                return false;
            }
            if (Current != null) backStack.Push(Current);
            Current = new JournalEntry(source);
            // Navigated is raised before Navigate returns, unlike the phone's frame, which
            // navigates asynchronously and raises it later.
            Navigated?.Invoke(this, new NavigationEventArgs(source, NavigationMode.New));
            return true;
        }

        public JournalEntry RemoveBackEntry()
        {
            if (backStack.Count == 0) return null;
            var entry = backStack.Pop();
            JournalEntryRemoved?.Invoke(this, new JournalEntryRemovedEventArgs(entry));
            return entry;
        }

        private bool Raise(Uri uri, NavigationMode mode)
        {
            var args = new NavigatingCancelEventArgs(uri, mode);
            Navigating?.Invoke(this, args);
            return !args.Cancel;
        }
    }

    public enum SupportedPageOrientation { Portrait = 1, Landscape = 2 }
}

namespace System.Windows.Navigation
{
    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public delegate void NavigatingCancelEventHandler(object sender, NavigatingCancelEventArgs e);

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public enum NavigationMode { New, Back, Refresh, Reset }

    public class JournalEntry
    {
        public JournalEntry(Uri source) { Source = source; }

        public Uri Source { get; private set; }
    }

    public class JournalEntryRemovedEventArgs : EventArgs
    {
        public JournalEntryRemovedEventArgs(JournalEntry entry) { Entry = entry; }

        public JournalEntry Entry { get; private set; }
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Uri uri, NavigationMode mode) { Uri = uri; NavigationMode = mode; }

        public NavigationMode NavigationMode { get; private set; }

        public Uri Uri { get; private set; }
    }

    public class NavigatingCancelEventArgs : EventArgs
    {
        public NavigatingCancelEventArgs(Uri uri, NavigationMode mode) { Uri = uri; NavigationMode = mode; }

        public bool Cancel { get; set; }

        public NavigationMode NavigationMode { get; private set; }

        public Uri Uri { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Uri uri, Exception e) { Uri = uri; Exception = e; }

        public Exception Exception { get; private set; }

        public bool Handled { get; set; }

        public Uri Uri { get; private set; }
    }
}
