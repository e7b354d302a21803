// Stand-in for the phone's Windows.Devices.Geolocation location service (Geolocator, Geoposition,
// Geocoordinate and their events). There is no GPS: the host feeds fixes through
// Geolocator.ReportPosition (the text-mode phone's `gps LAT LON [SPEED]` command).
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Devices.Geolocation
{
    public enum PositionAccuracy { Default, High }

    public enum PositionStatus { Ready, Disabled, NotInitialized }

    public sealed class Geocoordinate
    {
        internal Geocoordinate() { }

        public double Latitude { get; internal set; }

        public double Longitude { get; internal set; }

        /// <summary>Metres.</summary>
        public double? Altitude { get; internal set; }

        /// <summary>Horizontal accuracy in metres.</summary>
        public double Accuracy { get; internal set; }

        public double? AltitudeAccuracy { get; internal set; }

        /// <summary>Metres per second; null when the fix has none.</summary>
        public double? Speed { get; internal set; }

        /// <summary>Degrees from north; null until the device has moved.</summary>
        public double? Heading { get; internal set; }

        public DateTimeOffset Timestamp { get; internal set; }
    }

    public sealed class Geoposition
    {
        internal Geoposition(Geocoordinate coordinate) { Coordinate = coordinate; }

        public Geocoordinate Coordinate { get; }
    }

    public sealed class PositionChangedEventArgs
    {
        internal PositionChangedEventArgs(Geoposition position) { Position = position; }

        public Geoposition Position { get; }
    }

    public sealed class StatusChangedEventArgs
    {
        internal StatusChangedEventArgs(PositionStatus status) { Status = status; }

        public PositionStatus Status { get; }
    }

    public sealed class Geolocator
    {
        private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(5);
        private static readonly object Sync = new object();
        private static readonly List<WeakReference<Geolocator>> Live = new List<WeakReference<Geolocator>>();
        private static readonly List<TaskCompletionSource<Geoposition>> Waiters = new List<TaskCompletionSource<Geoposition>>();
        private static Geoposition last;

        private TypedEventHandler<Geolocator, PositionChangedEventArgs> positionChanged;
        /// <summary>The last position this instance raised PositionChanged for; null while nobody listens.</summary>
        private Geocoordinate lastRaised;

        public Geolocator()
        {
            lock (Sync)
            {
                Live.RemoveAll(w => !w.TryGetTarget(out _));
                Live.Add(new WeakReference<Geolocator>(this));
            }
        }

        public PositionAccuracy DesiredAccuracy { get; set; }

        /// <summary>Metres the device must move before PositionChanged fires again.</summary>
        public double MovementThreshold { get; set; }

        /// <summary>NotInitialized until the first fix arrives, then Ready.</summary>
        public PositionStatus LocationStatus => Volatile.Read(ref last) == null ? PositionStatus.NotInitialized : PositionStatus.Ready;

        public event TypedEventHandler<Geolocator, StatusChangedEventArgs> StatusChanged;

        /// <summary>Removing the last handler ends tracking, so the next handler's first fix always fires.</summary>
        public event TypedEventHandler<Geolocator, PositionChangedEventArgs> PositionChanged
        {
            add { lock (Sync) positionChanged += value; }
            remove { lock (Sync) { positionChanged -= value; if (positionChanged == null) lastRaised = null; } }
        }

        public IAsyncOperation<Geoposition> GetGeopositionAsync() => GetGeopositionAsync(TimeSpan.MaxValue, DefaultTimeout);

        /// <summary>
        /// Answers the last fix at once; without one, waits for the next ReportPosition up to the
        /// timeout and then fails with TimeoutException. Cancelling ends it as cancelled.
        /// </summary>
        public IAsyncOperation<Geoposition> GetGeopositionAsync(TimeSpan maximumAge, TimeSpan timeout)
        {
            return AsyncInfo.Run(token =>
            {
                TaskCompletionSource<Geoposition> waiter;
                lock (Sync)
                {
                    if (last != null) return Task.FromResult(last);
                    waiter = new TaskCompletionSource<Geoposition>(TaskCreationOptions.RunContinuationsAsynchronously);
                    Waiters.Add(waiter);
                }
                if (timeout < TimeSpan.Zero || timeout.TotalMilliseconds > int.MaxValue) timeout = Timeout.InfiniteTimeSpan;
                var timer = new Timer(_ => Fail(waiter, () => waiter.TrySetException(new TimeoutException(
                    "No position was reported within " + timeout.TotalSeconds + " s."))), null, timeout, Timeout.InfiniteTimeSpan);
                var registration = token.Register(() => Fail(waiter, () => waiter.TrySetCanceled(token)));
                waiter.Task.ContinueWith(_ => { timer.Dispose(); registration.Dispose(); }, TaskScheduler.Default);
                return waiter.Task;
            });
        }

        /// <summary>
        /// Host hook: a fix as the device would report it. The first one makes every locator Ready
        /// (StatusChanged). PositionChanged fires on a listening locator for its first fix and then
        /// whenever the fix lies at least MovementThreshold metres from the one it last raised.
        /// Pending GetGeopositionAsync calls get this fix.
        /// </summary>
        public static void ReportPosition(double latitude, double longitude, double? speed)
        {
            var point = new GeoCoordinate(latitude, longitude);
            if (speed < 0 || (speed.HasValue && double.IsNaN(speed.Value)))
                throw new ArgumentOutOfRangeException(nameof(speed), speed, "Speed must be zero or more metres per second.");

            bool first;
            Geoposition position;
            List<Geolocator> locators = new List<Geolocator>();
            List<TaskCompletionSource<Geoposition>> waiters;
            lock (Sync)
            {
                first = last == null;
                double? heading = null;
                if (!first)
                {
                    var previous = new GeoCoordinate(last.Coordinate.Latitude, last.Coordinate.Longitude);
                    heading = previous.GetDistanceTo(point) >= 1 ? previous.GetBearingTo(point) : last.Coordinate.Heading;
                }
                position = new Geoposition(new Geocoordinate
                {
                    Latitude = latitude,
                    Longitude = longitude,
                    Altitude = 0,
                    Accuracy = 10,
                    Speed = speed,
                    Heading = heading,
                    Timestamp = DateTimeOffset.Now,
                });
                last = position;
                foreach (var weak in Live)
                    if (weak.TryGetTarget(out var locator)) locators.Add(locator);
                waiters = new List<TaskCompletionSource<Geoposition>>(Waiters);
                Waiters.Clear();
            }

            foreach (var waiter in waiters) waiter.TrySetResult(position);
            foreach (var locator in locators)
            {
                if (first) locator.StatusChanged?.Invoke(locator, new StatusChangedEventArgs(PositionStatus.Ready));
                locator.Raise(position);
            }
        }

        private void Raise(Geoposition position)
        {
            TypedEventHandler<Geolocator, PositionChangedEventArgs> handler;
            lock (Sync)
            {
                handler = positionChanged;
                if (handler == null) return;
                if (lastRaised != null)
                {
                    double moved = new GeoCoordinate(lastRaised.Latitude, lastRaised.Longitude)
                        .GetDistanceTo(new GeoCoordinate(position.Coordinate.Latitude, position.Coordinate.Longitude));
                    if (moved < MovementThreshold) return;
                }
                lastRaised = position.Coordinate;
            }
            handler(this, new PositionChangedEventArgs(position));
        }

        private static void Fail(TaskCompletionSource<Geoposition> waiter, Action fail)
        {
            lock (Sync) if (!Waiters.Remove(waiter)) return;
            fail();
        }
    }
}
