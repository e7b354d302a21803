// Stand-in for Microsoft.Live.OverwriteOption (Live SDK for Windows Phone): what an upload does
// when the folder already holds a file of that name. src/ uses Overwrite only.
namespace Microsoft.Live
{
    public enum OverwriteOption
    {
        /// <summary>Fail with "resource_already_exists".</summary>
        DoNotOverwrite,

        /// <summary>Replace the existing file.</summary>
        Overwrite
    }
}
