// Stand-in for Microsoft.Live.LiveConnectSessionChangedEventArgs (Live SDK for Windows Phone): what
// the sign-in button hands to its SessionChanged handler (SettingsViewModel.SessionChangedCommand
// reads Error, Status and Session).
using System;

namespace Microsoft.Live
{
    public sealed class LiveConnectSessionChangedEventArgs : EventArgs
    {
        internal LiveConnectSessionChangedEventArgs(LiveConnectSessionStatus status, LiveConnectSession session, Exception error)
        {
            Status = status;
            Session = session;
            Error = error;
        }

        /// <summary>Null when the sign-in or sign-out went through.</summary>
        public Exception Error { get; private set; }

        /// <summary>The session when Status is Connected, otherwise null.</summary>
        public LiveConnectSession Session { get; private set; }

        public LiveConnectSessionStatus Status { get; private set; }
    }
}
