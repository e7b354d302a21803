/*
 * Wraps a LiveConnectClient so callers can read the signed-in account and its quota, and create,
 * list, upload, download and delete items in cloud storage. SignIn builds the shared client from a
 * session and SignOut drops it, and every other method uses that client, so those methods need a
 * prior SignIn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Live;

namespace CarTracking.Services
{
    public class SkyDriveService : ISkyDriveService
    {
        /// <summary>
        /// Null until SignIn and again after SignOut; IsConnected reports exactly this.
        /// </summary>
        private LiveConnectClient client;

        public string ClientId { get { return "YOUR_LIVE_CLIENT_ID"; } }

        public bool IsConnected { get { return client != null; } }

        public async Task<IDictionary<string, object>> CreateFolderAsync(string parentId, string name)
        {
            return (await client.PostAsync(parentId, new Dictionary<string, object> { { "name", name } })).Result;
        }

        public async Task DeleteObjectAsync(string id)
        {
            await client.DeleteAsync(id);
        }

        public async Task<Stream> DownloadFileAsync(string path, CancellationToken ct, Progress<LiveOperationProgress> progress)
        {
            // Appending "/content" to the path requests the file's bytes rather than its metadata.
            return (await client.DownloadAsync(path + "/content", ct, progress)).Stream;
        }

        public async Task<object> GetFolderAsync(string path)
        {
            // Returns only the response's "data" entry, typed as object, so callers must cast it.
            return (await client.GetAsync(path)).Result["data"];
        }

        public async Task<IDictionary<string, object>> GetMeAsync()
        {
            return (await client.GetAsync("me")).Result;
        }

        public async Task<IDictionary<string, object>> GetQuotaAsync()
        {
            return (await client.GetAsync("me/skydrive/quota")).Result;
        }

        public void SignIn(LiveConnectSession session)
        {
            client = new LiveConnectClient(session);
        }

        public void SignOut()
        {
            client = null;
        }

        public async Task UploadFileAsync(string folderId, string name, Stream stream, CancellationToken ct, Progress<LiveOperationProgress> progress)
        {
            // A file with the same name already in the folder is replaced.
            await client.UploadAsync(folderId, name, stream, OverwriteOption.Overwrite, ct, progress);
        }
    }
}
