// Stand-in for Microsoft.Live.LiveDownloadOperationResult (Live SDK for Windows Phone): a downloaded
// file's bytes. Stream is an in-memory copy positioned at 0; the caller disposes it.
using System.IO;

namespace Microsoft.Live
{
    public class LiveDownloadOperationResult
    {
        internal LiveDownloadOperationResult(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; private set; }
    }
}
