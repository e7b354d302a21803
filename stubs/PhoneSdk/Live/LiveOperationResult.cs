// Stand-in for Microsoft.Live.LiveOperationResult (Live SDK for Windows Phone): the answer to a
// request, as the JSON object the drive would send, parsed into dictionaries and lists.
using System.Collections.Generic;

namespace Microsoft.Live
{
    public class LiveOperationResult
    {
        internal LiveOperationResult(IDictionary<string, object> result)
        {
            Result = result;
        }

        public IDictionary<string, object> Result { get; private set; }
    }
}
