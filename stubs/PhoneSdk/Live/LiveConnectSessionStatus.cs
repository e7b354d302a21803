// Stand-in for Microsoft.Live.LiveConnectSessionStatus (Live SDK for Windows Phone): whether the
// sign-in left a usable session. src/ tests only for Connected; the sign-out hands NotConnected.
namespace Microsoft.Live
{
    public enum LiveConnectSessionStatus
    {
        NotConnected,
        Connected
    }
}
