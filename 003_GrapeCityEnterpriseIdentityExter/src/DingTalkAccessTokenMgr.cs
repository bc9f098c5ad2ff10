using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.DingTalk
{
    /// <summary>
    /// Keeps the corporate access token of an app in the temporary store until shortly before it
    /// expires, so every caller shares one token per app key.
    /// </summary>
    public static class DingTalkAccessTokenMgr
    {
        public static void Initialize(ITmpDataStore tmpDataStore)
        {
            if (tmpDataStore == null)
            {
                throw new ArgumentNullException(nameof(tmpDataStore));
            }

            _tmpDataStore = tmpDataStore;
        }

        public static async Task<string> GetAccessTokenAsync(HttpClient httpClient, string appKey, string appSecret)
        {
            string key = appKey.Trim();
            string secret = appSecret.Trim();
            string compositeKey = Convert.ToBase64String(Encoding.UTF8.GetBytes(key + ":" + secret));

            await _semaphore.WaitAsync();

            try
            {
                string accessToken = await _tmpDataStore.GetAsync<string>(compositeKey);

                if (string.IsNullOrEmpty(accessToken))
                {
                    var (token, expiresIn) = await RequestAccessTokenAsync(httpClient, key, secret);

                    if (string.IsNullOrEmpty(token) == false)
                    {
                        await _tmpDataStore.AddOrUpdateAsync(compositeKey, token, TimeSpan.FromSeconds(expiresIn) - _timeBuffer);
                        accessToken = token;
                    }
                }

                return accessToken;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// A non-success status or a nonzero "errcode" throws HttpRequestException, as the other
        /// DingTalk requests do.
        /// </summary>
        private static async Task<(string AccessToken, int ExpiresIn)> RequestAccessTokenAsync(HttpClient httpClient, string appKey, string appSecret)
        {
            var endpoint = QueryHelpers.AddQueryString(
                DingTalkHttpClients.ApiBaseAddress + "/gettoken",
                new Dictionary<string, string>
                {
                    ["appkey"] = appKey,
                    ["appsecret"] = appSecret
                });

            string responseContent;
            using (var response = await httpClient.GetAsync(endpoint))
            {
                responseContent = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpRequestException($"Retrieving access token failed, status code: {response.StatusCode}, content: {responseContent}");
                }
            }

            var jobj = JsonConvert.DeserializeObject<JObject>(responseContent);
            var errcode = jobj.Value<int>(DingTalkAuthenticationDefaults.FieldErrCode);
            if (errcode != 0)
            {
                var errmsg = jobj.Value<string>(DingTalkAuthenticationDefaults.FieldErrMsg);
                throw new HttpRequestException($"Retrieving access token failed, error code: {errcode}, error message: {errmsg}");
            }

            return (jobj.Value<string>(DingTalkAuthenticationDefaults.FieldAccessToken), jobj.Value<int>(DingTalkAuthenticationDefaults.FieldExpiresIn));
        }

        private static ITmpDataStore _tmpDataStore;
        private static readonly TimeSpan _timeBuffer = TimeSpan.FromMinutes(5);
        private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
    }
}
