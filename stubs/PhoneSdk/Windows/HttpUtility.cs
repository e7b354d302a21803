// Stand-in for the phone's System.Net.HttpUtility: hands URL encoding on to WebUtility.
namespace System.Net
{
    public static class HttpUtility
    {
        public static string UrlEncode(string value) => WebUtility.UrlEncode(value);
    }
}
