// Stand-in for Microsoft.Live.Controls.SignInButton (Live SDK for Windows Phone): the sign-in
// control, whose SessionChanged event the settings page hands to
// SettingsViewModel.SessionChangedCommand. Only the page (not compiled) uses the control itself, so
// no control is stood in for here; a host raises what the button would through two calls:
//   SignIn()  - the user signs in: Status Connected, a session for Environment.UserName, Error null;
//               Error is set instead (Status NotConnected, no session) when the drive's folder
//               cannot be reached.
//   SignOut() - the user signs out: Status NotConnected, Session null, Error null.
using System;

namespace Microsoft.Live.Controls
{
    public static class SignInButton
    {
        public static LiveConnectSessionChangedEventArgs SignIn()
        {
            try
            {
                LocalDrive.Open();
            }
            catch (LiveConnectException e)
            {
                return new LiveConnectSessionChangedEventArgs(LiveConnectSessionStatus.NotConnected, null, e);
            }

            var user = Environment.UserName;
            if (string.IsNullOrWhiteSpace(user))
                user = "User";

            return new LiveConnectSessionChangedEventArgs(LiveConnectSessionStatus.Connected, new LiveConnectSession(user), null);
        }

        public static LiveConnectSessionChangedEventArgs SignOut()
        {
            return new LiveConnectSessionChangedEventArgs(LiveConnectSessionStatus.NotConnected, null, null);
        }
    }
}
