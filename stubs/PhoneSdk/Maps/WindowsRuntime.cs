// Stand-in for the phone's Windows Runtime async plumbing: IAsyncOperation<T>, TypedEventHandler,
// AsyncInfo.Run and the AsTask()/GetAwaiter() extensions that turn an operation into a Task.
using System.Threading;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    public interface IAsyncOperation<TResult>
    {
        void Cancel();

        /// <summary>The result of a completed operation; throws its failure otherwise.</summary>
        TResult GetResults();
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class AsyncInfo
    {
        /// <summary>Starts the task at once; Cancel() signals the token handed to it.</summary>
        public static IAsyncOperation<TResult> Run<TResult>(Func<CancellationToken, Task<TResult>> taskProvider)
        {
            var cts = new CancellationTokenSource();
            return new TaskOperation<TResult>(taskProvider(cts.Token), cts);
        }
    }

    internal sealed class TaskOperation<TResult> : IAsyncOperation<TResult>
    {
        private readonly CancellationTokenSource cts;

        public TaskOperation(Task<TResult> task, CancellationTokenSource cts) { Task = task; this.cts = cts; }

        public Task<TResult> Task { get; }

        public void Cancel() { if (!Task.IsCompleted) cts.Cancel(); }

        public TResult GetResults() => Task.GetAwaiter().GetResult();
    }
}

namespace System
{
    using System.Runtime.InteropServices.WindowsRuntime;

    // In namespace System, as on the phone: callers reach AsTask through `using System;` alone.
    public static class WindowsRuntimeSystemExtensions
    {
        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source) =>
            AsTask(source, CancellationToken.None);

        /// <summary>Cancelling the token cancels the operation, whose task then ends as cancelled.</summary>
        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source, CancellationToken cancellationToken)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            var task = source is TaskOperation<TResult> op
                ? op.Task
                : Task.Run(() => source.GetResults());
            if (cancellationToken.CanBeCanceled && !task.IsCompleted)
            {
                var registration = cancellationToken.Register(source.Cancel);
                task.ContinueWith(_ => registration.Dispose(), TaskScheduler.Default);
            }
            return task;
        }

        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> source) =>
            source.AsTask().GetAwaiter();
    }
}
