/*
 * Runs, once per test process, a small web app on a free loopback port that plays both the update
 * service and the B2B service, and gives out its base address. The first read of Url runs Start
 * through the Lazy, which maps the routes, starts the server and returns the bound address; later
 * reads get that same address. Update entries come from one fixed table, each download answers
 * with text naming its source, version and path, and posted download reports wait in
 * PostedDownloads for tests to inspect.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using PelnoRel.Models;
using RENRELOR;

namespace BackEnd.Tests
{
    /// <summary>
    /// The outside services on loopback, started once: the update service (two versions of app 1, one file
    /// in both, each file's content telling where it came from; two more past the current one) and the B2B
    /// service (password "secret").
    /// </summary>
    public static class FakeServices
    {
        public static readonly ConcurrentQueue<string> PostedDownloads = new ConcurrentQueue<string>();

        /// <summary>
        /// The Lazy's default thread-safe mode runs Start once even when several tests read Url at
        /// the same moment.
        /// </summary>
        private static readonly Lazy<string> url = new Lazy<string>(Start);

        public static string Url => url.Value;

        private static string Start()
        {
            // Port 0 lets the system choose a free port; the address actually bound is read back
            // from app.Urls once the app has started.
            var app = WebApplication.Create(new[] { "--urls", "http://127.0.0.1:0" });
            string Sha(string text) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
            // A null checksum means the entry carries none. The two given checksums hash download
            // texts: "main 5 olddir/new.txt" is exactly what the file route returns for that entry
            // from the main source, while "another Notes.txt" differs from the "main 4 Notes.txt"
            // that is served.
            var files = new[]
            {
                (Version: 2, Path: "Notes.txt", Type: OperationType.Update, CheckSum: (string)null),
                (Version: 2, Path: "config/settings.txt", Type: OperationType.Update, CheckSum: (string)null),
                (Version: 3, Path: "Notes.txt", Type: OperationType.Update, CheckSum: (string)null),
                // Version 4 and 5 are only given for a /ServerVersion=5: an altered and a missing file, deletions, a new folder.
                (Version: 4, Path: "Notes.txt", Type: OperationType.Update, CheckSum: Sha("another Notes.txt")),
                (Version: 4, Path: "missing.txt", Type: OperationType.Update, CheckSum: (string)null),
                (Version: 4, Path: "old.txt", Type: OperationType.FileDeletion, CheckSum: (string)null),
                (Version: 4, Path: "olddir", Type: OperationType.DirectoryDeletion, CheckSum: (string)null),
                (Version: 4, Path: "newdir", Type: OperationType.DirectoryCreation, CheckSum: (string)null),
                (Version: 5, Path: "olddir/new.txt", Type: OperationType.Update, CheckSum: Sha("main 5 olddir/new.txt"))
            };

            app.MapGet("/api/Version/current/1", () => "3");
            // Entries above installedVersion up to upgradeVersion are listed, so installedVersion
            // 2 with upgradeVersion 3 gives only version 3's Notes.txt; the app in the query is
            // not read.
            app.MapGet("/api/Update", (HttpRequest request, int installedVersion, int upgradeVersion) => files
                .Where(file => file.Version > installedVersion && file.Version <= upgradeVersion)
                .Select(file => new
                {
                    Url = $"http://{request.Host}/files/main/{file.Version}/{file.Path}",
                    file.Version,
                    App = 1,
                    FilePath = file.Path,
                    file.Type,
                    file.CheckSum,
                    Mirrors = new[] { new { CountryCode = "PT", Url = $"http://{request.Host}/files/PT/{file.Version}/{file.Path}" } }
                }));
            // missing.txt answers 404 from the main source and the mirror alike.
            app.MapGet("/files/{source}/{version}/{**path}", (string source, int version, string path) => path == "missing.txt" ? Results.NotFound() : Results.Text($"{source} {version} {path}"));
            app.MapPost("/api/Update", async (HttpRequest request) => PostedDownloads.Enqueue(await new StreamReader(request.Body).ReadToEndAsync()));

            // Any username is accepted; only the password decides.
            app.MapPost("/JWT/token", (Login login) => login.Password == "secret" ? Results.Json("token-1") : Results.Unauthorized());
            // Only the exact header "Bearer token-1" gets the config, whose DestinationVat echoes
            // the VAT asked for.
            app.MapGet("/business/shared/dest/{vat}", (HttpRequest request, string vat) => request.Headers.Authorization == "Bearer token-1"
                ? Results.Json(new[] { new SharedConfig { Id = 1, SourceVat = "500000000", DestinationVat = vat, Name = "DefaultWarehouse", Value = "1" } })
                : Results.Unauthorized());

            app.Start();
            return app.Urls.First();
        }
    }
}
