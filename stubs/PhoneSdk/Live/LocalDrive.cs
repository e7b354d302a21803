// Part of the stand-in for Microsoft.Live.LiveConnectClient (Live SDK for Windows Phone): the cloud
// drive behind the client, kept in a real folder on this machine. The folder is named by the
// environment variable CARTRACKING_SKYDRIVE, or else is "SkyDrive" in the isolated store's root; it
// is made when missing.
//
// Ids: "me/skydrive" is the top folder; any other folder is "folder." and a file is "file."
// followed by its path below the top folder with '/' between names, escaped as a URI data string
// (so "Trips/a b.gpx" is "file.Trips%2Fa%20b.gpx"): an id never holds a '/', so "<id>/files" and
// "<id>/content" can always be split off again. Names are matched as the drive does, without regard
// to case, when deciding whether a name is taken.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;

namespace Microsoft.Live
{
    internal sealed class LocalDrive
    {
        internal const string EnvironmentVariable = "CARTRACKING_SKYDRIVE";
        internal const string RootId = "me/skydrive";

        /// <summary>The drive's fixed capacity: 7 GB.</summary>
        internal const long Capacity = 7L * 1024 * 1024 * 1024;

        private const string FolderPrefix = "folder.";
        private const string FilePrefix = "file.";
        private const string Access = "Just me";
        private static readonly char[] BadNameChars = "/\\:*?\"<>|".ToCharArray();

        private LocalDrive(string root)
        {
            Root = root;
        }

        /// <summary>Full path of the top folder, without a trailing separator.</summary>
        internal string Root { get; private set; }

        /// <summary>Finds (and makes, if missing) the folder that holds the drive.</summary>
        internal static LocalDrive Open()
        {
            string root;
            try
            {
                var configured = Environment.GetEnvironmentVariable(EnvironmentVariable);
                if (!string.IsNullOrWhiteSpace(configured))
                    root = configured;
                else
                    root = Path.Combine(IsolatedStoreRoot(), "SkyDrive");

                root = Path.TrimEndingDirectorySeparator(Path.GetFullPath(root));
                Directory.CreateDirectory(root);
            }
            catch (LiveConnectException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new LiveConnectException("request_failed", "The drive's folder cannot be made: " + e.Message, e);
            }

            return new LocalDrive(root);
        }

        private static string IsolatedStoreRoot()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // The store keeps its folder in a non-public property; there is no public way to
                // ask for it.
                var property = store.GetType().GetProperty("RootDirectory",
                    BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                var root = property == null ? null : property.GetValue(store) as string;
                if (string.IsNullOrEmpty(root))
                {
                    throw new LiveConnectException("request_failed",
                        "The isolated store does not tell its folder; set " + EnvironmentVariable + ".");
                }

                return root;
            }
        }

        #region Ids and paths

        internal string IdOf(string fullPath, bool isFolder)
        {
            if (PathEquals(fullPath, Root))
                return RootId;

            var relative = Path.GetRelativePath(Root, fullPath).Replace(Path.DirectorySeparatorChar, '/');
            return (isFolder ? FolderPrefix : FilePrefix) + Uri.EscapeDataString(relative);
        }

        /// <summary>The folder an id names; LiveConnectException "resource_not_found" when none.</summary>
        internal string FolderPath(string id)
        {
            if (id == RootId)
                return Root;

            var path = PathOf(id, FolderPrefix);
            if (path == null || !Directory.Exists(path))
                throw NotFound(id);
            return path;
        }

        /// <summary>The file an id names; LiveConnectException "resource_not_found" when none.</summary>
        internal string FilePath(string id)
        {
            var path = PathOf(id, FilePrefix);
            if (path == null || !File.Exists(path))
                throw NotFound(id);
            return path;
        }

        internal bool IsFileId(string id)
        {
            return id.StartsWith(FilePrefix, StringComparison.Ordinal);
        }

        internal bool IsFolderId(string id)
        {
            return id == RootId || id.StartsWith(FolderPrefix, StringComparison.Ordinal);
        }

        private string PathOf(string id, string prefix)
        {
            if (!id.StartsWith(prefix, StringComparison.Ordinal))
                return null;

            string relative;
            try
            {
                relative = Uri.UnescapeDataString(id.Substring(prefix.Length));
            }
            catch (UriFormatException)
            {
                return null;
            }

            var names = relative.Split('/');
            if (names.Any(n => n.Length == 0 || n == "." || n == ".."))
                return null;

            var path = Path.GetFullPath(Path.Combine(Root, Path.Combine(names)));
            // Never leave the drive's folder, whatever the id says.
            return path.StartsWith(Root + Path.DirectorySeparatorChar, StringComparison.Ordinal) ? path : null;
        }

        private static bool PathEquals(string a, string b)
        {
            return string.Equals(Path.TrimEndingDirectorySeparator(a), Path.TrimEndingDirectorySeparator(b), StringComparison.Ordinal);
        }

        internal static LiveConnectException NotFound(string id)
        {
            return new LiveConnectException("resource_not_found", "'" + id + "' names nothing on the drive.");
        }

        #endregion

        #region Names

        /// <summary>Throws "request_parameter_invalid" for a name the drive does not take.</summary>
        internal static void CheckName(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || name == "." || name == ".."
                || name.IndexOfAny(BadNameChars) >= 0 || name.Any(char.IsControl)
                || name != name.Trim() || name.EndsWith(".", StringComparison.Ordinal))
            {
                throw new LiveConnectException("request_parameter_invalid",
                    "'" + name + "' is not a valid name for a file or folder.");
            }
        }

        /// <summary>The entry of the folder whose name matches, ignoring case, or null.</summary>
        internal static FileSystemInfo FindEntry(string folder, string name)
        {
            return new DirectoryInfo(folder).EnumerateFileSystemInfos()
                .FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        #endregion

        #region Answers

        internal IDictionary<string, object> Quota()
        {
            var used = UsedBytes();
            return new Dictionary<string, object>
            {
                { "quota", Capacity },
                { "available", Math.Max(0L, Capacity - used) }
            };
        }

        internal long UsedBytes()
        {
            return SizeOf(new DirectoryInfo(Root));
        }

        internal IDictionary<string, object> Describe(FileSystemInfo entry)
        {
            var folder = entry as DirectoryInfo;
            var isRoot = folder != null && PathEquals(folder.FullName, Root);

            string parentId = null;
            if (!isRoot)
                parentId = IdOf(Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(entry.FullName)), true);

            var result = new Dictionary<string, object>
            {
                { "id", IdOf(entry.FullName, folder != null) },
                { "name", isRoot ? "SkyDrive" : entry.Name },
                { "parent_id", parentId },
                { "type", folder != null ? "folder" : "file" },
                { "size", folder != null ? SizeOf(folder) : ((FileInfo)entry).Length },
                { "created_time", Time(entry.CreationTimeUtc) },
                { "updated_time", Time(entry.LastWriteTimeUtc) },
                { "shared_with", new Dictionary<string, object> { { "access", Access } } }
            };

            if (folder != null)
                result["count"] = folder.EnumerateFileSystemInfos().Count();

            return result;
        }

        /// <summary>A folder's listing: {"data": [entry, ...]}, folders first, each by name.</summary>
        internal IDictionary<string, object> List(string folder)
        {
            var entries = new DirectoryInfo(folder).EnumerateFileSystemInfos()
                .OrderBy(e => e is DirectoryInfo ? 0 : 1)
                .ThenBy(e => e.Name, StringComparer.OrdinalIgnoreCase)
                .Select(e => (object)Describe(e))
                .ToList();

            return new Dictionary<string, object> { { "data", entries } };
        }

        private static long SizeOf(DirectoryInfo folder)
        {
            return folder.EnumerateFiles("*", new EnumerationOptions { RecurseSubdirectories = true, AttributesToSkip = 0 })
                .Sum(f => f.Length);
        }

        private static string Time(DateTime utc)
        {
            return utc.ToString("yyyy-MM-dd'T'HH:mm:ss'+0000'", CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
