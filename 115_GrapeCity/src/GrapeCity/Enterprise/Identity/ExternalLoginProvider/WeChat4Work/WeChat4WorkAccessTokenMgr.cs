/*
 * Caches WeChat for Work access tokens in the shared ITmpDataStore, so a new token is requested
 * only when the cached entry is missing or has expired. Initialize must be called once before
 * GetAccessTokenAsync, because the store field stays null until then. A single semaphore for the
 * whole process lets only one caller at a time check and refill the cache, so concurrent requests
 * do not each fetch a token.
 */
#nullable enable

using GrapeCity.Enterprise.Identity.ExternalLoginProvider;
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.WeChat4Work
{
    /// <summary>
    /// 企业微信访问令牌管理器
    /// </summary>
    public static class WeChat4WorkAccessTokenMgr
    {
        /// <summary>
        /// 初始化企业微信访问令牌管理器
        /// </summary>
        /// <param name="tmpDataStore">临时数据缓存</param>
        public static void Initialize(ITmpDataStore tmpDataStore)
        {
            if (tmpDataStore == null)
            {
                throw new ArgumentNullException(nameof(tmpDataStore));
            }

            _tmpDataStore = tmpDataStore;
        }

        /// <summary>
        /// 获取企业微信访问令牌
        /// </summary>
        /// <param name="httpClient">Http Client</param>
        /// <param name="corpId">企业ID</param>
        /// <param name="corpSecret">应用secret</param>
        public static async Task<string> GetAccessTokenAsync(HttpClient httpClient, string corpId, string corpSecret)
        {
            string id = corpId.Trim();
            string secret = corpSecret.Trim();
            // The key is the Base64 of the trimmed "corpId:secret", so each corp and secret pair
            // has its own cached token.
            string compositeKey = Convert.ToBase64String(Encoding.UTF8.GetBytes(id + ":" + secret));

            await _semaphore.WaitAsync();

            try
            {
                string accessToken = await _tmpDataStore.GetAsync<string>(compositeKey);

                if (string.IsNullOrEmpty(accessToken))
                {
                    var rst = await WeChat4WorkAuthenticationRequests.GetAccessTokenAsync(httpClient, id, secret);

                    if (string.IsNullOrEmpty(rst.AccessToken) == false)
                    {
                        // The entry expires five minutes before the lifetime the server reports;
                        // for 7200 seconds the token is cached for 6900.
                        await _tmpDataStore.AddOrUpdateAsync(compositeKey, rst.AccessToken, TimeSpan.FromSeconds(rst.ExpireSeconds) - _timeBuffer);
                        accessToken = rst.AccessToken;
                    }
                }

                // If the request yields no token, nothing is cached and the empty or null value is
                // returned as it came.
                return accessToken;
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown unchanged, and the finally block still releases
                // the semaphore.
                Console.WriteLine("Get access token failed, error message: " + ex.Message);

                throw;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        private static ITmpDataStore? _tmpDataStore;
        private static readonly TimeSpan _timeBuffer = TimeSpan.FromMinutes(5);
        private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
    }
}
