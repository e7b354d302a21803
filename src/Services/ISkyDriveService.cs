/*
 * Contract for the cloud drive service. It covers signing in with a Live session and signing out,
 * checking the connection, and reading user and quota data. It also covers creating folders,
 * deleting objects and reading folders, and downloading or uploading streams with cancellation and
 * progress reporting.
 */
using Microsoft.Live;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CarTracking.Services
{
    public interface ISkyDriveService
    {
        string ClientId { get; }
        bool IsConnected { get; }
        Task<IDictionary<string, object>> CreateFolderAsync(string parentId, string name);
        Task DeleteObjectAsync(string id);
        Task<Stream> DownloadFileAsync(string path, CancellationToken ct, Progress<LiveOperationProgress> progress);
        Task<object> GetFolderAsync(string path);
        Task<IDictionary<string, object>> GetMeAsync();
        Task<IDictionary<string, object>> GetQuotaAsync();
        void SignIn(LiveConnectSession session);
        void SignOut();
        Task UploadFileAsync(string folderId, string name, Stream stream, CancellationToken ct, Progress<LiveOperationProgress> progress);
    }
}
