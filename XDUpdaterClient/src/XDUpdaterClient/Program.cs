/*
 * Updates an installed application from the command line: it reads /App, /LocalVersion,
 * /ServerVersion and /Mirror, asks the server for the current version when none is given, and,
 * when the server is newer, fetches the operations for that version span. After reducing them to
 * the newest entry per path, it stops the application, applies deletions and directory creations
 * directly, and downloads updated files one at a time, backing up any file it replaces. Each
 * download runs asynchronously while Main waits on syncObject, and the progress and completion
 * handlers lock the same object to redraw the percentage and to wake Main. A failed or mismatched
 * download is removed, its backup is restored, and the application is started again at the end.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;

namespace XDUpdaterClient
{
    class Program
    {
        static int App = 0;
        /// <summary>
        /// int.MinValue and int.MaxValue mean the argument was not given: without /LocalVersion
        /// nothing is updated, and without /ServerVersion the server is asked.
        /// </summary>
        static int LocalVersion = int.MinValue;
        static int ServerVersion = int.MaxValue;
        /// <summary>
        /// A country code matched against Download.Mirrors; when it is null, each file comes from
        /// its own Url.
        /// </summary>
        static string Mirror = null;
        /// <summary>
        /// The last percentage written for the current file, so the progress handler redraws only
        /// when the value changes.
        /// </summary>
        static int LastPercent = -1;
        /// <summary>
        /// Set by the completion handler and read by Main after the wait ends; it is cleared after
        /// each refusal.
        /// </summary>
        static Exception DownloadError = null;

        /// <summary>
        /// The lock shared by Main and both WebClient handlers, and the monitor Main waits on; it
        /// is also passed as each download's user state, which is how the completion handler
        /// reaches it.
        /// </summary>
        static object syncObject = new object();

        static void Main(string[] args)
        {
            string[] parameters = null;
            string parameterValue = null;

            // Each argument is read as name=value. Arguments without '=' are ignored, only the
            // text between the first and second '=' becomes the value, and names match by prefix
            // while ignoring case, so /APP=2 sets App.
            for (int i = 0; i < args.Length; i++)
            {
                parameters = args[i].Split('=');

                if (parameters != null && parameters.Length > 1)
                {
                    parameterValue = parameters[1];

                    if (parameters[0].StartsWith("/App", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Convert.ToInt32 throws on a non-numeric value, which ends the program
                        // before anything changes.
                        App = Convert.ToInt32(parameterValue);
                    }
                    else if (parameters[0].StartsWith("/LocalVersion", StringComparison.InvariantCultureIgnoreCase))
                    {
                        LocalVersion = Convert.ToInt32(parameterValue);
                    }
                    else if (parameters[0].StartsWith("/ServerVersion", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ServerVersion = Convert.ToInt32(parameterValue);
                    }
                    else if (parameters[0].StartsWith("/Mirror", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Mirror = parameterValue;
                    }
                }
            }

            if (ServerVersion.Equals(int.MaxValue))
            {
                // .Result blocks until the request ends; the API gives 0 on a failed request or a
                // non-integer body, so an update then happens only for a negative local version.
                ServerVersion = XDUpdaterAPI.GetServerVersion(App).Result;
            }

            if (!LocalVersion.Equals(int.MinValue))
            {
                if (ServerVersion > LocalVersion)
                {
                    List<Download> downloadList = XDUpdaterAPI.GetFileList(App, LocalVersion, ServerVersion).Result;

                    // A null list (failed request or unreadable JSON) or an empty one leaves the
                    // application running and untouched.
                    if (downloadList != null && downloadList.Count > 0)
                    {
                        downloadList = DownloadOptimizer.Optimize(downloadList);

                        Console.WriteLine("Stopping {0}", ((AppDescriptor)App).ToString());

                        // Only the PelnoRel service is stopped; for other App values nothing is
                        // stopped or restarted.
                        AppManagement.KillApp(App);

                        // Entries run in ascending version order; an exception from any file
                        // operation ends the program with the application still stopped.
                        foreach (Download download in downloadList)
                        {
                            if (download.Type == RENRELOR.OperationType.FileDeletion)
                            {
                                if (File.Exists(download.FilePath))
                                {
                                    File.Delete(download.FilePath);
                                }

                                continue;
                            }
                            else if (download.Type == RENRELOR.OperationType.DirectoryDeletion)
                            {
                                if (Directory.Exists(download.FilePath))
                                {
                                    Directory.Delete(download.FilePath, true);
                                }

                                continue;
                            }
                            else if (download.Type == RENRELOR.OperationType.DirectoryCreation)
                            {
                                Directory.CreateDirectory(download.FilePath);
                                continue;
                            }

                            // An existing file is moved to path.bak so a refused download can be
                            // undone; an older .bak is deleted first because File.Move fails when
                            // the destination exists.
                            bool replaced = File.Exists(download.FilePath);

                            if (replaced)
                            {
                                if (File.Exists(download.FilePath + ".bak"))
                                {
                                    File.Delete(download.FilePath + ".bak");
                                }

                                File.Move(download.FilePath, download.FilePath + ".bak");
                            }
                            else
                            {
                                // For a new file, its parent directory is created; a bare file
                                // name has no directory part and lands in the working directory.
                                if (!string.IsNullOrEmpty(Path.GetDirectoryName(download.FilePath)))
                                {
                                    if (!Directory.Exists(Path.GetDirectoryName(download.FilePath)))
                                    {
                                        Directory.CreateDirectory(Path.GetDirectoryName(download.FilePath));
                                    }
                                }
                            }

                            WebClient client = new WebClient();
                            client.DownloadProgressChanged += WebClient_DownloadProgressChanged;
                            client.DownloadFileCompleted += HandleDownloadComplete;
                            lock (syncObject)
                            {
                                // Writing "   0%" lets later percentages up to "100%" overwrite
                                // the same columns, with the spaces giving room for more digits.
                                Console.Write("Downloading {0}   0%", download.FilePath);
                                LastPercent = 0;

                                // With /Mirror given, the first mirror whose CountryCode equals it
                                // exactly (case-sensitive) is used; with no such mirror or no
                                // list, the file's own Url is used.
                                if (Mirror == null)
                                {
                                    client.DownloadFileAsync(new Uri(download.Url), download.FilePath, syncObject);
                                }
                                else
                                {
                                    RENRELOR.Mirror selectedMirror = null;

                                    if (download.Mirrors != null && download.Mirrors.Count > 0)
                                    {
                                        selectedMirror = download.Mirrors.FirstOrDefault(m => m.CountryCode == Mirror);
                                    }

                                    if (selectedMirror != null)
                                    {
                                        client.DownloadFileAsync(new Uri(selectedMirror.Url), download.FilePath, syncObject);
                                    }
                                    else
                                    {
                                        client.DownloadFileAsync(new Uri(download.Url), download.FilePath, syncObject);
                                    }
                                }

                                // Wait releases syncObject so the handlers can lock it, and
                                // returns after HandleDownloadComplete pulses. Since Main holds
                                // the lock from before the download starts, that pulse cannot
                                // arrive before the wait.
                                Monitor.Wait(syncObject);
                            }

                            // A failed download, or a file whose checksum differs from the one given, is refused: the file it replaced comes back.
                            if (DownloadError != null || !CheckSumMatches(download))
                            {
                                // DownloadError is tested first, so no checksum is computed for a
                                // failed download.
                                Console.WriteLine("Refused {0}: {1}", download.FilePath, DownloadError != null ? DownloadError.Message : "checksum mismatch");
                                DownloadError = null;
                                // Removes the partial or mismatched file; a new file that is
                                // refused leaves nothing behind.
                                File.Delete(download.FilePath);

                                if (replaced)
                                {
                                    // Restores the copy saved before the download; after a
                                    // success, the .bak file stays beside the new file.
                                    File.Move(download.FilePath + ".bak", download.FilePath);
                                }
                            }
                        }

                        Console.WriteLine("Restarting {0}", ((AppDescriptor)App).ToString());

                        // The application is started even when some files were refused, each of
                        // which is back in its earlier state.
                        AppManagement.StartApp(App);
                    }
                }
            }
        }

        /// <summary>
        /// Redraws the percentage in place by moving back over the new value's digits plus the '%'
        /// sign. For example, from "   9%" to 10 it moves back 3 columns over " 9%" and writes
        /// "10%", using a padding space. Near the left edge, such as after a wrapped line, it
        /// writes where the cursor stands.
        /// </summary>
        private static void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            lock (syncObject)
            {
                if (LastPercent != e.ProgressPercentage)
                {
                    var lengthOfPercentage = (e.ProgressPercentage > 0 ? e.ProgressPercentage : 1).ToString().Length;

                    if (Console.CursorLeft > lengthOfPercentage)
                    {
                        Console.SetCursorPosition(Console.CursorLeft - lengthOfPercentage - 1, Console.CursorTop);
                    }
                    else
                    {
                        Console.SetCursorPosition(Console.CursorLeft, Console.CursorTop);
                    }

                    Console.Write("{0}%", e.ProgressPercentage);

                    LastPercent = e.ProgressPercentage;
                }
            }
        }

        /// <summary>
        /// Any file passes when no checksum is given. Otherwise the digest is chosen by the
        /// checksum's hex length: 32 gives MD5, 40 gives SHA-1, and any other length gives SHA-256.
        /// The whole file is read into memory, and case is ignored because Convert.ToHexString
        /// writes upper case.
        /// </summary>
        private static bool CheckSumMatches(Download download)
        {
            if (string.IsNullOrEmpty(download.CheckSum))
            {
                return true;
            }

            byte[] data = File.ReadAllBytes(download.FilePath);
            byte[] hash = download.CheckSum.Length == 32 ? MD5.HashData(data) : download.CheckSum.Length == 40 ? SHA1.HashData(data) : SHA256.HashData(data);

            return Convert.ToHexString(hash).Equals(download.CheckSum, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Runs when a download ends, whether it succeeded or failed. It backs up four columns over
        /// the last percentage and writes "100%" or "failed", records the error for Main, and
        /// pulses the syncObject Main waits on.
        /// </summary>
        private static void HandleDownloadComplete(object sender, AsyncCompletedEventArgs e)
        {
            lock (e.UserState)
            {
                if (Console.CursorLeft > 3)
                {
                    Console.SetCursorPosition(Console.CursorLeft - 4, Console.CursorTop);
                }
                else
                {
                    Console.SetCursorPosition(Console.CursorLeft, Console.CursorTop);
                }

                DownloadError = e.Error;
                Console.Write(e.Error == null ? "100%" : "failed");

                LastPercent = 100;

                Console.WriteLine();

                Monitor.Pulse(e.UserState);
            }
        }
    }
}
