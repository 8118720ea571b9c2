/*
 * Downloads a list of http urls into a local folder on a thread-pool worker and reports the local
 * paths in the order of the input urls. Files already present are reused unless told otherwise.
 * Each url maps to a file name through a pluggable naming delegate, by default its base name plus
 * a SHA-256 of the whole url. Download filters the urls, fills in the default naming and folder,
 * then fetches in parallel and calls back from the worker thread. DownloadFiles is a one-call
 * wrapper that configures a new instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using System.Linq;

using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Core.Utils
{
    public class DownloadManager
    {
        public delegate string UniqueIdenfier(string fileName);
        public delegate void Callback(IList<string> filesPath);

        /// <summary>
        /// Starts as the hash-based default; a null set here is replaced on the next Download.
        /// </summary>
        public UniqueIdenfier CurrentUniqueIdenfier { get; set; } = DefaultUniqueIdenfierImpl;

        public string CurrentPath { get; set; } = DefaultPath;

        public DownloadManager()
        {

        }

        public DownloadManager(string path)
        {
            CurrentPath = path;
        }

        #region Statics

        /// <summary>
        /// Recomputed from Constants.RootPath on each read.
        /// </summary>
        public static string DefaultPath => Constants.RootPath + "/cache";

        public static UniqueIdenfier DefaultUniqueIdenfier => DefaultUniqueIdenfierImpl;

        #endregion

        #region Parameters

        /// <summary>
        /// When false, a file already at the target path is reused instead of being downloaded
        /// again.
        /// </summary>
        public bool DownloadIfExists { get; set; } = false;

        #endregion

        #region Public methods

        public void Download(IList<string> urls, Callback callback)
        {
            // Keeps only entries that begin with "http", compared case-sensitively, which also
            // admits https.
            var validUrls = urls.Select(e => e).Where(e => e.StartsWith("http", StringComparison.Ordinal)).ToList();

            // With no valid url, the callback runs at once on the caller's thread with an empty
            // list.
            if (validUrls.Count == 0)
            {
                callback?.Invoke(new List<string>());
                return;
            }

            // DownloadFiles can pass a null delegate and an empty path; both fall back to the
            // defaults here.
            if (CurrentUniqueIdenfier == null)
                CurrentUniqueIdenfier = DefaultUniqueIdenfierImpl;

            if (string.IsNullOrEmpty(CurrentPath))
                CurrentPath = DefaultPath;

            ThreadPool.QueueUserWorkItem(delegate
            {
                // Keyed by each url's position, so the results can be put back in input order
                // after the unordered parallel loop.
                var dict = new ConcurrentDictionary<int, string>();

                Directory.CreateDirectory(CurrentPath);

                Parallel.ForEach(validUrls, (url) =>
                {
                    var uiId = CurrentUniqueIdenfier(url);

                    var filePath = Path.Combine(CurrentPath, uiId);

                    // IndexOf returns the first match, so duplicate urls share one index and one
                    // slot, and the later TryAdd has no effect.
                    int index = validUrls.IndexOf(url);

                    // don't download if exists
                    //
                    if (!DownloadIfExists && File.Exists(filePath))
                    {
                        // An existing file counts as a success without any network call.
                        dict.TryAdd(index, filePath);
                    }
                    else
                    {
                        var webClient = new WebClient();

                        try
                        {
                            // Blocks this parallel worker until the file is written or the call
                            // throws.
                            webClient.DownloadFile(url, filePath);

                            dict.TryAdd(index, filePath);
                        }
                        catch (Exception)
                        {
                            // A failed download leaves its slot empty, and it is dropped below.
                        }
                        finally
                        {
                            webClient.Dispose();
                        }
                    }
                });

                // Example: for urls A, B and C where B fails, the slots are [pathA, null, pathC]
                // and the callback gets [pathA, pathC].
                var arrange = new string[validUrls.Count];

                foreach (var e in dict)
                {
                    arrange[e.Key] = e.Value;
                }

                // The callback runs on the thread-pool thread, so UI callers must marshal back to
                // their own thread.
                callback?.Invoke(arrange.Where(url => !string.IsNullOrEmpty(url)).ToList());

            });
        }

        /// <summary>
        /// path defaults to empty and uniqueIdenfier to null, and Download replaces both with the
        /// defaults.
        /// </summary>
        public static void DownloadFiles(IList<string> urls, Callback callback, string path = "", UniqueIdenfier uniqueIdenfier = null, bool downloadIfExists = false)
        {
            var downloader = new DownloadManager(path);

            downloader.DownloadIfExists = downloadIfExists;
            downloader.CurrentUniqueIdenfier = uniqueIdenfier;
            downloader.CurrentPath = path;

            downloader.Download(urls, callback);
        }

        #endregion

        #region Private methods 

        /// <summary>
        /// Example: "a/my-pic.jpg" gives "my_pic" and returns it with the SHA-256 of the whole url
        /// plus ".jpg"; names without extension get ".png".
        /// </summary>
        private static string DefaultUniqueIdenfierImpl(string fileName)
        {
            // Format url to valid filename
            //
            var ext = Path.GetExtension(fileName);

            if (string.IsNullOrEmpty(ext))
                ext = ".png";

            var uiId = Path.GetFileNameWithoutExtension(fileName);

            // Hyphens in the base name become underscores; all other characters pass through
            // unchanged.
            uiId = uiId.Replace('-', '_');

            // The whole url's hash keeps apart urls that end in the same file name, and it is the
            // same in every run.
            using (var sha = System.Security.Cryptography.SHA256.Create())
                return uiId + "_" + BitConverter.ToString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(fileName))).Replace("-", "") + ext;
        }

        #endregion
    }
}
