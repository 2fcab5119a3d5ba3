/*
 * Fetches the shared configurations addressed to the licensed client's VAT number from an HTTP
 * API. It posts the credentials as JSON to a token endpoint, adds the returned token as a bearer
 * header on the injected HttpClient, then GETs the list and deserializes it. A failed status or a
 * thrown exception yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RalnoRa.Utils;
using PelnoRel.Models;

namespace PelnoRel.Clients
{
    public class XDB2BHttpClient : XDB2BClientInterface
    {
        private readonly HttpClient _client;

        public XDB2BHttpClient(HttpClient client)
        {
            _client = client;
        }

        public async Task<List<SharedConfig>> GetCurrentSharedConfigs(string username, string password)
        {
            // Starts empty so that the failure paths return an empty list.
            List<SharedConfig> currentSharedConfigs = new List<SharedConfig>();
            try
            {
                Login login = new Login();
                login.Username = username;
                login.Password = password;
                string apiLogin = @"JWT/token";
                var stringPayload = JsonConvert.SerializeObject(login);
                var content = new StringContent(stringPayload, Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(apiLogin, content);
                if (response.IsSuccessStatusCode)
                {
                    string token = await response.Content.ReadAsStringAsync();
                    // The token body arrives as a JSON string literal, so its surrounding quotes
                    // are stripped: "\"abc\"" becomes abc.
                    token = token.Trim('"');
                    string sharedConfigsPath = String.Format("business/shared/dest/{0}", XDLicence.ClientVat);
                    // Set on the client's default headers, so it also applies to later requests
                    // sent through this HttpClient.
                    _client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    var sharedConfigsResponse = await _client.GetAsync(sharedConfigsPath);
                    if (sharedConfigsResponse.IsSuccessStatusCode)
                    {
                        string result = await sharedConfigsResponse.Content.ReadAsStringAsync();
                        currentSharedConfigs = JsonConvert.DeserializeObject<List<SharedConfig>>(result);
                    }
                }
            }
            catch
            {
            }
            return currentSharedConfigs;
        }
    }
}
