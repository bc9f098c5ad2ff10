/*
 * Sends an HTTP request with HttpClient and an OAuth bearer token, returning the response body as
 * a stream. When the caller's token holder has no access token, one is first fetched from the
 * token endpoint, using either the client-credentials grant or the password grant, and written
 * back through the ref parameter so later calls can reuse it. The request is a GET or a POST, and
 * a POST carries either a form-encoded body or a string body. Six specific error statuses become
 * GcException with matching codes. Every token call goes through RequestOauth, which posts a form
 * and parses the JSON reply.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Authentication;
using GrapeCity.Data.DataSource.Common.Abstraction.HttpRequest;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;
using System.Text;
using System.Threading;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Network
{
    /// <summary>
    /// Passed by ref so tokens fetched once stay with the caller; RefreshToken stays null when the
    /// endpoint returned none.
    /// </summary>
    public class OAuthTokens
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
    }
    public static class OAuthRequest
    {
        /// <summary>
        /// Property names read from the token endpoint's JSON; refresh_token is also sent as the
        /// grant_type value when refreshing.
        /// </summary>
        private const string access_token = "access_token";
        private const string refresh_token = "refresh_token";
        /// <summary>
        /// A non-empty AccessToken in tokens is sent as it is; a new token is requested only when
        /// the holder is null or empty and settings is not null.
        /// </summary>
        public static Stream RequstStream(string uri, AuthenticationSettings settings, HttpRequestSettings httpRequestSettings, ref OAuthTokens tokens, CancellationToken? cancellationToken = default, Dictionary<string, string> httpHeaders = null)
        {
            bool isPost = httpRequestSettings.RequestMethod?.ToUpper() == "POST";
            // GetAsync and PostAsync buffer the whole body by default, so the stream returned
            // below stays readable after this client is disposed.
            using (var client = new HttpClient())
            {
                //authentication.
                if (settings != null)
                {
                    if (tokens == null || string.IsNullOrEmpty(tokens.AccessToken))
                    {
                        try
                        {
                            // Any exception here is replaced by a fresh CannotAccessOAuthToken
                            // exception, so the error detail GetToken attaches is not carried
                            // along.
                            tokens = GetToken(settings, cancellationToken);
                        }
                        catch
                        {
                            throw new GcException(GcErrorCode.CannotAccessOAuthToken);
                        }
                    }
                    // Set on the client defaults, so the bearer token goes out on both the GET and
                    // POST paths.
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tokens.AccessToken);
                }

                if (httpHeaders != null)
                {
                    foreach (var header in httpHeaders)
                        client.DefaultRequestHeaders.TryAddWithoutValidation(header.Key, header.Value);
                }

                // Sends with POST when isGetRequest is false, where null content posts an empty
                // body, and with GET otherwise. Only the six statuses below throw; any other
                // status, success or not, returns its body as data.
                var respMessage = new Func<HttpContent, bool, Stream>((r, isGetRequest) =>
                {
                    HttpResponseMessage response = null;
                    if (!isGetRequest)
                        response = client.PostAsync(uri, r).Result;
                    else
                        response = client.GetAsync(uri).Result;
                    if (response.StatusCode == HttpStatusCode.NotFound)
                        throw new GcException(GcErrorCode.URLNotFound).AddInfo("state code", response.StatusCode)
                            .AddInfo("message", response.RequestMessage);
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                        throw new GcException(GcErrorCode.AuthenticationFailed).AddInfo("state code", response.StatusCode)
                            .AddInfo("message", response.RequestMessage);
                    if (response.StatusCode == HttpStatusCode.BadRequest)
                        throw new GcException(GcErrorCode.BadRequest).AddInfo("state code", response.StatusCode)
                            .AddInfo("message", response.RequestMessage);
                    if (response.StatusCode == HttpStatusCode.Forbidden)
                        throw new GcException(GcErrorCode.Forbidden).AddInfo("state code", response.StatusCode)
                            .AddInfo("message", response.RequestMessage);
                    if (response.StatusCode == HttpStatusCode.MethodNotAllowed)
                        throw new GcException(GcErrorCode.MethodNotAllowed).AddInfo("state code", response.StatusCode)
                            .AddInfo("message", response.RequestMessage);
                    if (response.StatusCode == HttpStatusCode.InternalServerError)
                        throw new GcException(GcErrorCode.DataSourceInternalServerError).AddInfo("state code", response.StatusCode)
                            .AddInfo("message", response.RequestMessage);

                    // Blocks on the read, as both send calls above block on Result.
                    return response.Content.ReadAsStreamAsync().Result;
                });

                if (isPost)
                {
                    var payload = httpRequestSettings.Payload;
                    if (!string.IsNullOrEmpty(httpRequestSettings.Payload))
                    {
                        string contentType = null;
                        httpHeaders?.TryGetValue("Content-Type", out contentType);
                        // Only an exact form-urlencoded value, ignoring case, selects the form
                        // body; when the header is absent contentType stays null and the string
                        // branch is used.
                        if (contentType?.ToLower() == "application/x-www-form-urlencoded")
                        {
                            // The payload must be a JSON array of Key/Value objects; duplicate
                            // keys make ToDictionary throw.
                            var content = new FormUrlEncodedContent
                                (JsonConvert.DeserializeObject<ParameterTuple[]>(httpRequestSettings.Payload).ToDictionary(s => s.Key, s => s.Value));
                            return respMessage(content, false);
                        }
                        else
                        {
                            // StringContent defaults to text/plain UTF-8. A given Content-Type
                            // replaces it, but it must be a bare media type, because a value with
                            // parameters such as charset makes the MediaTypeHeaderValue
                            // constructor throw.
                            var content = new StringContent(payload);
                            if (contentType != null)
                                content.Headers.ContentType = new MediaTypeHeaderValue(contentType);
                            return respMessage(content, false);
                        }
                    }
                    else
                    {
                        return respMessage(null, false);
                    }
                }
                else
                {
                    return respMessage(null, true);
                }
            }
        }
        /// <summary>
        /// Builds the token request form for the configured grant and returns the parsed access
        /// token and optional refresh token.
        /// </summary>
        private static OAuthTokens GetToken(AuthenticationSettings settings, CancellationToken? cancellationToken)
        {
            AuthenticationHeaderValue authHaderValue = null;
            Dictionary<string, string> content = new Dictionary<string, string>();
            // The client-credentials grant carries the client id and secret in the form body. Any
            // other grant type is sent as the password grant, with the client pair in a Basic
            // header instead.
            if (settings.GrantType == GrantType.client_credentials)
            {
                content.Add("grant_type", "client_credentials");
                content.Add("client_id", settings.ClientId);
                content.Add("client_secret", settings.ClientSecret);
            }
            else
            {
                //password
                content.Add("grant_type", "password");
                content.Add("username", settings.UserName);
                content.Add("password", settings.Password);
                // ASCII encoding turns any non-ASCII character in the id or secret into '?'.
                byte[] plainTextBytes = Encoding.ASCII.GetBytes(settings.ClientId + ":" + settings.ClientSecret);
                var hValue = Convert.ToBase64String(plainTextBytes);
                authHaderValue = new AuthenticationHeaderValue("Basic", hValue);
            }

            // Scope is sent only when it is non-empty.
            if (!string.IsNullOrEmpty(settings.Scope))
                content.Add("scope", settings.Scope);
            var obj = RequestOauth(settings.TokenEndpoint, content, authHaderValue,cancellationToken);
            // An "error" member is checked for whatever the HTTP status was, since RequestOauth
            // never looks at the status.
            if (obj.TryGetValue("error", out var errorToken))
            {
                string error = errorToken.Value<string>();
                throw new GcException(GcErrorCode.CannotAccessOAuthToken).AddInfo("error", error);
            }
            // access_token is required in the reply, while refresh_token is optional and becomes
            // null when absent.
            string accessToken = obj.GetValue(access_token).Value<string>();
            string refreshToken = obj.TryGetValue(refresh_token, out var refreshTokenValue) ? refreshTokenValue.Value<string>() : null;
            var tokens = new OAuthTokens()
            {
                AccessToken = accessToken,
                RefreshToken = refreshToken
            };
            return tokens;
        }
        /// <summary>
        /// Exchanges a refresh token for a new access token, sending the client pair in the form
        /// body. Only the access token is returned, so a refresh token included in the reply is not
        /// passed back. The reply is not checked for an "error" member.
        /// </summary>
        public static string RefreshToken(AuthenticationSettings settings, string refreshtoken, CancellationToken? cancellationToken = default)
        {
            Dictionary<string, string> content = new Dictionary<string, string>() 
            { 
                {"grant_type",refresh_token }, 
                { refresh_token ,refreshtoken },
                {  "client_id" ,settings.ClientId},
                {"client_secret",settings.ClientSecret}
            };
            JObject result = RequestOauth(settings.TokenEndpoint, content,null, cancellationToken);
            string accessToken = result.GetValue(access_token).Value<string>();
            return accessToken;
        }

        /// <summary>
        /// Posts the form, with the optional Authorization header, and parses the reply body as a
        /// JSON object; a body that is not a JSON object makes JObject.Parse throw. The
        /// cancellation token is used only when one is supplied.
        /// </summary>
        private static JObject RequestOauth(string tokenEndpoint, IEnumerable<KeyValuePair<string, string>> contentValues, AuthenticationHeaderValue authenticationHeader, CancellationToken? cancellationToken)
        {
            using (var client = new HttpClient())
            {
                if (authenticationHeader != null)
                    client.DefaultRequestHeaders.Authorization = authenticationHeader;
                var content = new FormUrlEncodedContent(contentValues);
                var result = cancellationToken.HasValue ? client.PostAsync(tokenEndpoint, content, cancellationToken.Value).Result :
                    client.PostAsync(tokenEndpoint, content).Result;
                var obj = JObject.Parse(result.Content.ReadAsStringAsync().Result);
                return obj;
            }
        }
    }
}
