// Stand-in for Microsoft.Live.LiveConnectException (Live SDK for Windows Phone): a failed drive
// request. ErrorCode is "resource_not_found" for an id or path that names nothing,
// "resource_already_exists" for a name already taken in a folder, "request_url_invalid" for a path
// the drive does not serve, "request_parameter_invalid" for a bad name or argument,
// "resource_quota_exceeded" for an upload the drive has no room for, and "request_failed" when the
// backing folder cannot be read or written.
using System;

namespace Microsoft.Live
{
    public class LiveConnectException : Exception
    {
        public LiveConnectException(string errorCode, string message)
            : this(errorCode, message, null)
        {
        }

        public LiveConnectException(string errorCode, string message, Exception innerException)
            : base(message, innerException)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; private set; }

        public override string ToString()
        {
            return ErrorCode + ": " + base.ToString();
        }
    }
}
