using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Server.Tests
{
    public static class PageRequests
    {
        /// <summary>
        /// Asks for a page as a signed-in browser does, following each redirect by hand with the
        /// client's token (HttpClient drops the Authorization header on the redirects it follows),
        /// and checks that it ends on a page answering 200 with each of the values in it. Gives
        /// the redirects taken.
        /// </summary>
        public static async Task<List<string>> AssertPageAsync(this HttpClient signedIn, string url, params string[] values)
        {
            using var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = signedIn.BaseAddress };
            client.DefaultRequestHeaders.Authorization = signedIn.DefaultRequestHeaders.Authorization;
            var redirects = new List<string>();
            var response = await client.GetAsync(url);
            while ((int)response.StatusCode is >= 300 and < 400 && redirects.Count < 5)
            {
                redirects.Add(response.Headers.Location.OriginalString);
                response = await client.GetAsync(response.Headers.Location);
            }
            var body = await response.Content.ReadAsStringAsync();
            Assert.True(response.StatusCode == HttpStatusCode.OK && values.All(body.Contains), $"{url}: {(int)response.StatusCode} {body}");
            return redirects;
        }
    }
}
