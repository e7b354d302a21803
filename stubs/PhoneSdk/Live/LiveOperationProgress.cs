// Stand-in for Microsoft.Live.LiveOperationProgress (Live SDK for Windows Phone): how far an upload
// or download has got, reported through the IProgress the caller passes.
namespace Microsoft.Live
{
    public class LiveOperationProgress
    {
        internal LiveOperationProgress(long bytesTransferred, long totalBytes)
        {
            BytesTransferred = bytesTransferred;
            TotalBytes = totalBytes;
        }

        public long BytesTransferred { get; private set; }

        /// <summary>The full length, or -1 when the source stream cannot tell it.</summary>
        public long TotalBytes { get; private set; }

        /// <summary>0 to 100; 100 once done even when TotalBytes is unknown.</summary>
        public double ProgressPercentage
        {
            get
            {
                if (TotalBytes > 0)
                    return 100.0 * BytesTransferred / TotalBytes;
                return 0.0;
            }
        }
    }
}
