// Stand-in for the phone's Microsoft.Phone.Maps.Services query base: Query<T> (QueryAsync,
// CancelAsync, IsBusy, QueryCompleted), QueryCompletedEventArgs<T>, and the awaitable
// GetRouteAsync()/GetMapLocationsAsync() wrappers the callers use.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Phone.Maps.Services
{
    public sealed class QueryCompletedEventArgs<T> : AsyncCompletedEventArgs
    {
        internal QueryCompletedEventArgs(T result, Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
            Result = result;
        }

        public T Result { get; }
    }

    public abstract class Query<T>
    {
        private bool cancelled;

        public bool IsBusy { get; private set; }

        public event EventHandler<QueryCompletedEventArgs<T>> QueryCompleted;

        /// <summary>
        /// Answers from the inputs as they are now, but raises QueryCompleted later: posted to the
        /// caller's SynchronizationContext, or on the thread pool when there is none.
        /// </summary>
        public void QueryAsync()
        {
            if (IsBusy) throw new InvalidOperationException("The query is already running.");
            IsBusy = true;
            cancelled = false;

            T result = default(T);
            Exception error = null;
            try { result = Execute(); }
            catch (Exception e) { error = e; }

            SendOrPostCallback complete = _ =>
            {
                IsBusy = false;
                var args = cancelled
                    ? new QueryCompletedEventArgs<T>(default(T), null, true, null)
                    : new QueryCompletedEventArgs<T>(result, error, false, null);
                QueryCompleted?.Invoke(this, args);
            };
            var context = SynchronizationContext.Current;
            if (context != null) context.Post(complete, null);
            else ThreadPool.QueueUserWorkItem(_ => complete(null));
        }

        /// <summary>A running query then completes with Cancelled set.</summary>
        public void CancelAsync()
        {
            if (IsBusy) cancelled = true;
        }

        internal abstract T Execute();
    }

    public static class QueryExtensions
    {
        public static Task<Route> GetRouteAsync(this RouteQuery query) => Run(query);

        public static Task<IList<MapLocation>> GetMapLocationsAsync(this Query<IList<MapLocation>> query) => Run(query);

        /// <summary>Cancelled queries end the task as cancelled (TaskCanceledException), errors rethrow.</summary>
        private static Task<T> Run<T>(Query<T> query)
        {
            var tcs = new TaskCompletionSource<T>();
            EventHandler<QueryCompletedEventArgs<T>> handler = null;
            handler = (sender, e) =>
            {
                query.QueryCompleted -= handler;
                if (e.Cancelled) tcs.TrySetCanceled();
                else if (e.Error != null) tcs.TrySetException(e.Error);
                else tcs.TrySetResult(e.Result);
            };
            query.QueryCompleted += handler;
            try { query.QueryAsync(); }
            catch { query.QueryCompleted -= handler; throw; }
            return tcs.Task;
        }
    }
}
