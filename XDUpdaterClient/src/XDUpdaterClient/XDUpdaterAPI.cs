/*
 * Calls the update server's HTTP endpoints through one shared HttpClient, using a base URL from
 * XDUPDATER_API_URL or a default.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace XDUpdaterClient
{
    public static class XDUpdaterAPI
    {
        private static readonly string BASE_URL = Environment.GetEnvironmentVariable("XDUPDATER_API_URL") ?? "https://service.example/api";
        private static HttpClient client = new HttpClient();

        /// <summary>
        /// Returns null when the status is not a success or the body cannot be parsed; the parse
        /// error is printed, but exceptions from GetAsync are not caught.
        /// </summary>
        public static async Task<List<Download>> GetFileList(int app, int localVersion, int serverVersion)
        {
            string url = string.Format("{0}/Update/?app={1}&installedVersion={2}&upgradeVersion={3}", BASE_URL, app, localVersion, serverVersion);
            List<Download> downloadList = null;
            var response = await client.GetAsync(url);

            if (response.IsSuccessStatusCode)
            {
                try
                {
                    downloadList = JsonConvert.DeserializeObject<List<Download>>(await response.Content.ReadAsStringAsync());
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }

            return downloadList;
        }

        /// <summary>
        /// Returns 0 when the status is not a success or the body is not a plain integer.
        /// </summary>
        public static async Task<int> GetServerVersion(int app)
        {
            string url = string.Format("{0}/Version/current/{1}", BASE_URL, app);
            int serverVersion = 0;
            var response = await client.GetAsync(url);

            if (response.IsSuccessStatusCode)
            {
                int.TryParse(await response.Content.ReadAsStringAsync(), out serverVersion);
            }

            return serverVersion;
        }

        /// <summary>
        /// Posts the download as UTF-8 JSON to the Update endpoint without inspecting the response.
        /// </summary>
        public static async Task PostDownloadInfo(Download download)
        {
            string json = JsonConvert.SerializeObject(download);
            ByteArrayContent content = new ByteArrayContent(Encoding.UTF8.GetBytes(json));
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
            string url = string.Format("{0}/Update", BASE_URL);

            await client.PostAsync(url, content);
        }
    }
}
