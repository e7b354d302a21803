// Stand-in for the phone's shell: the application service with its lifetime events (raised by the host,
// stubs/Phone), idle detection, and the app's live tile, whose updates are printed.
using System;
using System.Collections.Generic;

namespace Microsoft.Phone.Shell
{
    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }

        public static PhoneApplicationService Current { get; private set; }

        /// <summary>
        /// The value is only stored here; on the phone, Disabled keeps the phone from locking when
        /// the user is idle.
        /// </summary>
        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<ClosingEventArgs> Closing;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<RunningInBackgroundEventArgs> RunningInBackground;

        public void RaiseActivated() => Activated?.Invoke(this, new ActivatedEventArgs());

        public void RaiseClosing() => Closing?.Invoke(this, new ClosingEventArgs());

        public void RaiseDeactivated() => Deactivated?.Invoke(this, new DeactivatedEventArgs());

        public void RaiseLaunching() => Launching?.Invoke(this, new LaunchingEventArgs());

        public void RaiseRunningInBackground() => RunningInBackground?.Invoke(this, new RunningInBackgroundEventArgs());
    }

    public class ActivatedEventArgs : EventArgs { }

    public class ClosingEventArgs : EventArgs { }

    public class DeactivatedEventArgs : EventArgs { }

    public class LaunchingEventArgs : EventArgs { }

    public class RunningInBackgroundEventArgs : EventArgs { }

    public enum IdleDetectionMode { Enabled, Disabled }

    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class IconicTileData : ShellTileData
    {
        public string WideContent1 { get; set; }

        public string WideContent2 { get; set; }
    }

    public class ShellTile
    {
        /// <summary>The app's own tile, pinned to the start screen.</summary>
        public static IEnumerable<ShellTile> ActiveTiles { get; } = new[] { new ShellTile() };

        public void Update(ShellTileData data)
        {
            var iconic = data as IconicTileData;
            Console.WriteLine("tile: " + data.Title + (iconic == null ? "" : " | " + iconic.WideContent1 + " | " + iconic.WideContent2));
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    // Stand-ins for the phone's mail and SMS composers: Show prints what would be sent.
    public class EmailComposeTask
    {
        public string Body { get; set; }

        public string Subject { get; set; }

        public string To { get; set; }

        public void Show() => Console.WriteLine("e-mail to " + To + ": " + Subject + Environment.NewLine + Body);
    }

    public class SmsComposeTask
    {
        public string Body { get; set; }

        public string To { get; set; }

        public void Show() => Console.WriteLine("sms to " + To + ":" + Environment.NewLine + Body);
    }
}
