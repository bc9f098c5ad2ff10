/*
 * Opens a response stream for a URI through WebRequest. It can add a Basic Authorization header
 * built from the settings and any caller headers. For POST it writes the payload as the request
 * body, either as form-encoded pairs taken from a JSON array or as raw UTF-8 text. It then waits
 * for the response, through a cancellable async path only when a token is supplied. A separate
 * HttpClient extension retries a GET a fixed number of times.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Authentication;
using GrapeCity.Data.DataSource.Common.Abstraction.HttpRequest;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Network
{
    public static class BasicAuthRequest
    {
        #region public
        public static Stream RequestStream(string uri, AuthenticationSettings authSettings, HttpRequestSettings httpRequestSettings, CancellationToken? cancellationToken = default, Dictionary<string, string> httpHeaders = null)
        {
            // The method is compared case-insensitively; anything other than POST, including a
            // null RequestMethod, keeps the request's default method.
            bool isPost = httpRequestSettings.RequestMethod?.ToUpper() == "POST";
            var request = WebRequest.Create(uri);
            //authentication
            if (authSettings != null)
            {
                request.Headers.Add("Authorization", GetAuthorization(authSettings.UserName, authSettings.Password));
            }

            if (httpHeaders != null)
            {
                foreach (var item in httpHeaders)
                    request.Headers.Add(item.Key, item.Value);
            }

            // Method has to be set before GetRequestStream is called, because a request still on
            // its default GET method refuses to supply a body stream.
            if (isPost)
            {
                request.Method = "POST";
                // A POST with a null or empty payload is sent with no body.
                if (!string.IsNullOrEmpty(httpRequestSettings.Payload))
                {
                    using (var requestStream = request.GetRequestStream())
                    {
                        var payload = httpRequestSettings.Payload;
                        // The form branch is taken only when Content-Type matches exactly,
                        // ignoring case; a value such as one carrying a charset suffix falls
                        // through to the raw UTF-8 branch.
                        if (httpHeaders != null && httpHeaders.ContainsKey("Content-Type") && httpHeaders["Content-Type"]?.ToLower() == "application/x-www-form-urlencoded")
                        {
                            // The payload must be a JSON array of objects with Key and Value; a
                            // repeated Key makes ToDictionary throw.
                            var content = new FormUrlEncodedContent(JsonConvert.DeserializeObject<ParameterTuple[]>
                    (httpRequestSettings.Payload).ToDictionary(s => s.Key, s => s.Value));
                            // Blocking here makes the copy finish before the using block disposes
                            // the request stream.
                            content.CopyToAsync(requestStream).Wait();

                        }
                        else
                        {
                            var param = Encoding.UTF8.GetBytes(payload);
                            requestStream.Write(param, 0, param.Length);
                        }
                    }
                }
            }

            // The returned stream is the only handle to the response, so the caller must dispose
            // it.
            var response = cancellationToken.HasValue ? GetResponse(request, cancellationToken.Value).Result : request.GetResponse();
            return response.GetResponseStream();
        }
        #endregion
        #region private
        /// <summary>
        /// Joins the credentials as "user:password", UTF-8 encodes them and base64s the result; for
        /// example "a" and "b" give "Basic YTpi".
        /// </summary>
        private static string GetAuthorization(string username, string password)
        {
            string authorization = string.Format("{0}:{1}", username, password);
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(authorization));
        }
        /// <summary>
        /// The registration aborts the request when the token is cancelled. The resulting
        /// WebException is rethrown as OperationCanceledException only if cancellation was
        /// requested. Disposing the registration stops a later cancel from aborting a finished
        /// request.
        /// </summary>
        private async static Task<WebResponse> GetResponse(WebRequest request, CancellationToken cancellationToken)
        {
            using (var ctr = cancellationToken.Register(() =>
            {
                request.Abort();
            }))
            {
                try
                {
                    return await request.GetResponseAsync();
                }
                catch (WebException ex)
                {
                    if (cancellationToken.IsCancellationRequested)
                        throw new OperationCanceledException(ex.Message, ex, cancellationToken);
                    throw;
                }
            }
        }
        #endregion
    }
    public static class HttpClientExtension
    {
        /// <summary>
        /// Trace with tryCounts 3: the attempts run with cnt at 2, 3 and 4, and the third failure
        /// is rethrown. The GcException below is reached only when tryCounts is below 1.
        /// </summary>
        public static async Task<HttpResponseMessage> GCGetAsync(this HttpClient client, string url, int tryCounts = 3)
        {
            var cnt = 1;
            while (cnt++ <= tryCounts)
            {
                try
                {
                    return await client.GetAsync(url);
                }
                catch
                {
                    if (cnt > tryCounts)
                        throw;
                }
            }

            throw new GcException(GcErrorCode.NetworkOverTryCount).AddInfo("URI", client.BaseAddress.ToString());
        }
    }
}
