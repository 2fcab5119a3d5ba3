/*
 * Tests the updater end to end by running its assembly with dotnet in a new temporary folder,
 * pointed at a fake update service, then checking what it printed and which files it left behind.
 * Service stop and restart are checked through a status file whose last two lines must read
 * Stopped then Running. RunUpdater and EmptyFolder serve the process-based tests, and each of
 * those tests makes its own folder. Two tests call the library in-process: one posts a download
 * record and one collapses a download list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using RENRELOR;
using Xunit;
using XDUpdaterClient;

namespace BackEnd.Tests
{
    public class UpdaterTests
    {
        /// <summary>
        /// Only the last lines of this file are checked, so entries left by earlier runs do not
        /// affect a test.
        /// </summary>
        private static readonly string ServiceStatusFile = Path.Combine(Path.GetTempPath(), "PelnoRel");

        /// <summary>
        /// Runs the updater in that folder against the fake update service, and answers what it printed.
        /// </summary>
        private static string RunUpdater(string folder, params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true };
            // The assembly that holds DownloadOptimizer is started as the updater program. Each
            // argument is added on its own, so no quoting is needed.
            start.ArgumentList.Add(typeof(DownloadOptimizer).Assembly.Location);
            args.ToList().ForEach(start.ArgumentList.Add);
            // Set only for the child process, so the updater's API calls reach the fake service.
            start.Environment["XDUPDATER_API_URL"] = FakeServices.Url + "/api";

            using (var process = Process.Start(start))
            {
                // Output is read to the end before waiting, because waiting first can block if the
                // output pipe fills.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // A nonzero exit fails whichever test called this helper.
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        private static string EmptyFolder()
        {
            return Directory.CreateTempSubdirectory("updater").FullName;
        }

        [Fact]
        public void UpdatesEachFileToItsNewestVersionWhileTheServiceIsStopped()
        {
            string folder = EmptyFolder();

            string output = RunUpdater(folder, "/App=1", "/LocalVersion=1");

            Assert.StartsWith("Stopping PelnoRel", output);
            Assert.Contains("Downloading Notes.txt", output);
            Assert.Contains("Downloading config/settings.txt", output);
            // Splitting on the phrase and skipping the first piece leaves one piece per
            // occurrence, so Single proves the file was downloaded exactly once.
            Assert.Single(output.Split("Downloading Notes.txt").Skip(1));
            Assert.EndsWith("Restarting PelnoRel" + Environment.NewLine, output);
            Assert.Equal("main 3 Notes.txt", File.ReadAllText(Path.Combine(folder, "Notes.txt")));
            Assert.Equal("main 2 config/settings.txt", File.ReadAllText(Path.Combine(folder, "config", "settings.txt")));
            Assert.Equal(new[] { "Stopped", "Running" }, File.ReadAllLines(ServiceStatusFile).TakeLast(2));

            // The second run replaces the edited file with the downloaded one and keeps the edited
            // content as Notes.txt.bak.
            File.WriteAllText(Path.Combine(folder, "Notes.txt"), "installed");
            RunUpdater(folder, "/App=1", "/LocalVersion=1");

            Assert.Equal("installed", File.ReadAllText(Path.Combine(folder, "Notes.txt.bak")));
            Assert.Equal("main 3 Notes.txt", File.ReadAllText(Path.Combine(folder, "Notes.txt")));
        }

        [Fact]
        public void ServerVersionBoundsTheUpdateAndMirrorPicksTheCountrysAddress()
        {
            string folder = EmptyFolder();

            // ServerVersion=2 stops the update at version 2, and the PT mirror gives content
            // marked PT.
            RunUpdater(folder, "/App=1", "/LocalVersion=1", "/ServerVersion=2", "/Mirror=PT");
            Assert.Equal("PT 2 Notes.txt", File.ReadAllText(Path.Combine(folder, "Notes.txt")));

            // The unknown mirror XX gives the main content, and with no ServerVersion the newest
            // version, 3, is installed.
            RunUpdater(folder, "/App=1", "/LocalVersion=1", "/Mirror=XX");
            Assert.Equal("main 3 Notes.txt", File.ReadAllText(Path.Combine(folder, "Notes.txt")));
        }

        [Fact]
        public void AppliesDeletionsInVersionOrderAndRefusesFailedOrAlteredFiles()
        {
            string folder = EmptyFolder();
            File.WriteAllText(Path.Combine(folder, "Notes.txt"), "installed");
            File.WriteAllText(Path.Combine(folder, "missing.txt"), "kept");
            File.WriteAllText(Path.Combine(folder, "old.txt"), "old");
            Directory.CreateDirectory(Path.Combine(folder, "olddir"));
            File.WriteAllText(Path.Combine(folder, "olddir", "a.txt"), "a");

            // The update runs from version 3 to 5. The assertions below show that Notes.txt and
            // missing.txt keep their contents, old.txt is removed, olddir holds only new.txt, and
            // newdir is created.
            string output = RunUpdater(folder, "/App=1", "/LocalVersion=3", "/ServerVersion=5");

            Assert.Equal("installed", File.ReadAllText(Path.Combine(folder, "Notes.txt")));
            Assert.Equal("kept", File.ReadAllText(Path.Combine(folder, "missing.txt")));
            // Single throws unless exactly one output line starts with this text, and that line
            // must not report 100%.
            Assert.DoesNotContain("100%", output.Split('\n').Single(line => line.StartsWith("Downloading missing.txt")));
            Assert.False(File.Exists(Path.Combine(folder, "old.txt")));
            Assert.Equal(new[] { "new.txt" }, Directory.GetFiles(Path.Combine(folder, "olddir")).Select(Path.GetFileName));
            Assert.True(Directory.Exists(Path.Combine(folder, "newdir")));
            Assert.EndsWith("Restarting PelnoRel" + Environment.NewLine, output);
        }

        /// <summary>
        /// Without LocalVersion, or with LocalVersion at 3, the updater prints nothing and writes
        /// nothing.
        /// </summary>
        [Theory]
        [InlineData("/App=1")]
        [InlineData("/App=1", "/LocalVersion=3")]
        public void DoesNothingWithoutAnOlderLocalVersion(params string[] args)
        {
            string folder = EmptyFolder();

            Assert.Equal(string.Empty, RunUpdater(folder, args));
            Assert.Empty(Directory.GetFileSystemEntries(folder));
        }

        [Fact]
        public async Task PostDownloadInfoPostsTheDownloadAsJson()
        {
            // Set on this process because PostDownloadInfo runs in-process here.
            Environment.SetEnvironmentVariable("XDUPDATER_API_URL", FakeServices.Url + "/api");

            await XDUpdaterAPI.PostDownloadInfo(new Download { App = 1, Version = 3, FilePath = "Notes.txt" });

            // Each posted body is parsed as JSON, and the test passes if any body has this path
            // and version.
            Assert.Contains(FakeServices.PostedDownloads.Select(JObject.Parse), posted => (string)posted["FilePath"] == "Notes.txt" && (int)posted["Version"] == 3);
        }

        [Fact]
        public void OptimizeKeepsOnlyTheNewestVersionOfEachFile()
        {
            var downloads = new List<Download>
            {
                new Download { FilePath = "a", Version = 2 },
                new Download { FilePath = "a", Version = 5 },
                new Download { FilePath = "b", Version = 3 },
                new Download { FilePath = "a", Version = 4 }
            };

            var optimized = DownloadOptimizer.Optimize(downloads);

            // The output is sorted because its order is not part of the check. Path a has versions
            // 2, 5 and 4, so 5 remains, and b keeps 3.
            Assert.Equal(new[] { ("a", 5), ("b", 3) }, optimized.Select(d => (d.FilePath, d.Version)).OrderBy(d => d.Item1));
        }
    }
}
