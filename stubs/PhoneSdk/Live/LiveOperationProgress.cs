// Stand-in for Microsoft.Live.LiveOperationProgress (Live SDK for Windows Phone): how far an upload
// or download has got, reported through the IProgress the caller passes. The stand-in drive always
// knows the full length, so TotalBytes is never unknown.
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

        public long TotalBytes { get; private set; }
    }
}
