// Stand-in for Microsoft.Live.LiveConnectClient (Live SDK for Windows Phone): the drive requests
// src/Services/SkyDriveService.cs makes, answered from the local folder of LocalDrive (see there for
// the folder and the id scheme). Paths served:
//   GetAsync     "me"                     {"id": "me", "name": signed-in user}
//                "me/skydrive/quota"      {"quota": long, "available": long}
//                "<folder id>/files"      {"data": List<object> of entry dictionaries}
//                "<folder or file id>"    the entry dictionary
//   PostAsync    "<folder id>", {"name"}  makes the folder, answers its entry
//   DeleteAsync  "<folder or file id>"    removes it (a folder with all it holds)
//   DownloadAsync "<file id>/content"     the file's bytes
//   UploadAsync  "<folder id>", name      writes the file, answers its entry
// An entry has id, name, parent_id (null for the top folder), type ("folder" or "file"), size,
// count (folders), created_time, updated_time and shared_with {"access"}. A query ("?locale=...")
// is ignored. Failures come as LiveConnectException (see there for the codes); a cancelled token
// gives a cancelled task. The work is done at once on the caller's thread and the returned task is
// already complete, so awaiting it on a UI SynchronizationContext cannot deadlock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Live
{
    public class LiveConnectClient
    {
        private const int ChunkSize = 64 * 1024;

        private readonly LiveConnectSession session;

        public LiveConnectClient(LiveConnectSession session)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            this.session = session;
        }

        public Task<LiveOperationResult> GetAsync(string path)
        {
            return Run(CancellationToken.None, () =>
            {
                var request = Request.Parse(path);
                if (request.Id == "me" && request.Suffix == null)
                {
                    return new Dictionary<string, object> { { "id", "me" }, { "name", session.UserName } };
                }

                var drive = LocalDrive.Open();
                if (request.Id == LocalDrive.RootId && request.Suffix == "quota")
                    return drive.Quota();

                if (request.Suffix == "files")
                {
                    if (drive.IsFileId(request.Id))
                        throw Invalid(path);
                    return drive.List(Folder(drive, request.Id));
                }

                if (request.Suffix != null)
                    throw Invalid(path);

                if (drive.IsFileId(request.Id))
                    return drive.Describe(new FileInfo(drive.FilePath(request.Id)));
                return drive.Describe(new DirectoryInfo(Folder(drive, request.Id)));
            });
        }

        public Task<LiveOperationResult> PostAsync(string path, IDictionary<string, object> body)
        {
            return Run(CancellationToken.None, () =>
            {
                var request = Request.Parse(path);
                var drive = LocalDrive.Open();
                if (request.Suffix != null || drive.IsFileId(request.Id))
                    throw Invalid(path);

                var parent = Folder(drive, request.Id);

                object value = null;
                if (body != null)
                    body.TryGetValue("name", out value);
                var name = value as string;
                LocalDrive.CheckName(name);

                if (LocalDrive.FindEntry(parent, name) != null)
                {
                    throw new LiveConnectException("resource_already_exists",
                        "'" + name + "' is already in the folder.");
                }

                return drive.Describe(Directory.CreateDirectory(Path.Combine(parent, name)));
            });
        }

        public Task<LiveOperationResult> DeleteAsync(string path)
        {
            return Run(CancellationToken.None, () =>
            {
                var request = Request.Parse(path);
                var drive = LocalDrive.Open();
                if (request.Suffix != null || request.Id == LocalDrive.RootId)
                    throw Invalid(path);

                if (drive.IsFileId(request.Id))
                    File.Delete(drive.FilePath(request.Id));
                else
                    Directory.Delete(Folder(drive, request.Id), true);

                return new Dictionary<string, object>();
            });
        }

        public Task<LiveDownloadOperationResult> DownloadAsync(string path, CancellationToken ct, IProgress<LiveOperationProgress> progress)
        {
            try
            {
                ct.ThrowIfCancellationRequested();

                var request = Request.Parse(path);
                var drive = LocalDrive.Open();
                if (!drive.IsFileId(request.Id))
                {
                    Folder(drive, request.Id); // an id naming nothing is "not found", not "invalid"
                    throw Invalid(path);
                }

                if (request.Suffix != null && request.Suffix != "content")
                    throw Invalid(path);

                var copy = new MemoryStream();
                using (var file = new FileStream(drive.FilePath(request.Id), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    Copy(file, copy, file.Length, ct, progress);
                }

                copy.Position = 0;
                return Task.FromResult(new LiveDownloadOperationResult(copy));
            }
            catch (Exception e)
            {
                return Fail<LiveDownloadOperationResult>(e, ct);
            }
        }

        public Task<LiveOperationResult> UploadAsync(string path, string fileName, Stream inputStream, OverwriteOption option,
            CancellationToken ct, IProgress<LiveOperationProgress> progress)
        {
            return Run(ct, () =>
            {
                if (inputStream == null)
                    throw new ArgumentNullException("inputStream");

                var request = Request.Parse(path);
                var drive = LocalDrive.Open();
                if (request.Suffix != null || drive.IsFileId(request.Id))
                    throw Invalid(path);

                var folder = Folder(drive, request.Id);
                LocalDrive.CheckName(fileName);

                var existing = LocalDrive.FindEntry(folder, fileName);
                if (existing is DirectoryInfo || (existing != null && option != OverwriteOption.Overwrite))
                {
                    throw new LiveConnectException("resource_already_exists",
                        "'" + fileName + "' is already in the folder.");
                }

                // The whole input is read before anything on the drive changes, so a cancelled or
                // failed upload leaves the folder as it was.
                var bytes = new MemoryStream();
                inputStream.CopyTo(bytes);
                ct.ThrowIfCancellationRequested();

                var replaced = existing == null ? 0L : ((FileInfo)existing).Length;
                if (drive.UsedBytes() - replaced + bytes.Length > LocalDrive.Capacity)
                {
                    throw new LiveConnectException("resource_quota_exceeded",
                        "The drive has no room for '" + fileName + "'.");
                }

                // A name differing only in case replaces the old file under the new name.
                if (existing != null && existing.Name != fileName)
                    existing.Delete();

                var target = Path.Combine(folder, fileName);
                bytes.Position = 0;
                using (var file = new FileStream(target, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    Copy(bytes, file, bytes.Length, CancellationToken.None, progress);
                }

                return drive.Describe(new FileInfo(target));
            });
        }

        #region Helpers

        private static string Folder(LocalDrive drive, string id)
        {
            if (!drive.IsFolderId(id) && !drive.IsFileId(id))
                throw LocalDrive.NotFound(id);
            if (drive.IsFileId(id))
            {
                drive.FilePath(id); // a missing file is "not found"
                throw new LiveConnectException("request_url_invalid", "'" + id + "' is a file, not a folder.");
            }

            return drive.FolderPath(id);
        }

        private static void Copy(Stream from, Stream to, long total, CancellationToken ct, IProgress<LiveOperationProgress> progress)
        {
            var buffer = new byte[ChunkSize];
            long done = 0;
            if (progress != null)
                progress.Report(new LiveOperationProgress(0, total));

            int read;
            while ((read = from.Read(buffer, 0, buffer.Length)) > 0)
            {
                ct.ThrowIfCancellationRequested();
                to.Write(buffer, 0, read);
                done += read;
                if (progress != null)
                    progress.Report(new LiveOperationProgress(done, total));
            }
        }

        private static LiveConnectException Invalid(string path)
        {
            return new LiveConnectException("request_url_invalid", "The drive does not serve '" + path + "'.");
        }

        private static Task<LiveOperationResult> Run(CancellationToken ct, Func<IDictionary<string, object>> work)
        {
            try
            {
                ct.ThrowIfCancellationRequested();
                return Task.FromResult(new LiveOperationResult(work()));
            }
            catch (Exception e)
            {
                return Fail<LiveOperationResult>(e, ct);
            }
        }

        /// <summary>
        /// A cancelled token gives a cancelled task (awaiting it throws TaskCanceledException); a
        /// file-system failure becomes LiveConnectException "request_failed".
        /// </summary>
        private static Task<T> Fail<T>(Exception e, CancellationToken ct)
        {
            if (e is OperationCanceledException && ct.IsCancellationRequested)
                return Task.FromCanceled<T>(ct);
            if (e is IOException || e is UnauthorizedAccessException || e is System.Security.SecurityException)
                e = new LiveConnectException("request_failed", "The drive's folder cannot be read or written: " + e.Message, e);
            return Task.FromException<T>(e);
        }

        /// <summary>A request path split into the id and what follows it ("files", "content", "quota").</summary>
        private sealed class Request
        {
            internal string Id;
            internal string Suffix;

            internal static Request Parse(string path)
            {
                if (string.IsNullOrWhiteSpace(path))
                    throw new LiveConnectException("request_url_invalid", "The request has no path.");

                var text = path.Trim();
                var query = text.IndexOf('?');
                if (query >= 0)
                    text = text.Substring(0, query);
                text = text.Trim('/');

                var request = new Request { Id = text };
                // Ids never hold a '/' except the top folder's "me/skydrive".
                var slash = text.StartsWith(LocalDrive.RootId, StringComparison.Ordinal)
                    ? text.IndexOf('/', LocalDrive.RootId.Length)
                    : text.IndexOf('/');
                if (slash >= 0)
                {
                    request.Id = text.Substring(0, slash);
                    request.Suffix = text.Substring(slash + 1);
                }

                if (request.Id.Length == 0)
                    throw new LiveConnectException("request_url_invalid", "The drive does not serve '" + path + "'.");

                return request;
            }
        }

        #endregion
    }
}
