// Stand-in for Microsoft.Live.LiveConnectSession (Live SDK for Windows Phone). There is no account
// server here: a session only carries the name of the user who signed in on this machine, which
// LiveConnectClient answers for "me". Sessions are made by Microsoft.Live.Controls.SignInButton.SignIn.
namespace Microsoft.Live
{
    public sealed class LiveConnectSession
    {
        internal LiveConnectSession(string userName)
        {
            UserName = userName;
        }

        /// <summary>The signed-in user's display name.</summary>
        internal string UserName { get; private set; }
    }
}
