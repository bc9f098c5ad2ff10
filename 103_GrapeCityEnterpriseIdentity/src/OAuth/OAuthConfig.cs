/*
 * Holds one OAuth provider's settings as bound from configuration and copies them onto ASP.NET
 * Core OAuthOptions for a named scheme. CopyToOAuthOptions sets the endpoints, credentials,
 * callback path, timeout and scopes, and registers claim actions from ClaimMappings. It also hooks
 * two events: after the token exchange the user-info endpoint is called and its JSON is run
 * through those claim actions, and a remote failure is answered with a JSON 500. IsValid checks
 * whether the settings are complete enough to use.
 */
using GrapeCity.Enterprise.Identity.Extensions;
using IdentityServer4;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.OAuth;
using Microsoft.AspNetCore.Http;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.OAuth
{
    public class OAuthConfig
    {
        public string DisplayName { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }

        public string AuthorizationEndpoint { get; set; }
        public string TokenEndpoint { get; set; }
        public string UserInformationEndpoint { get; set; }
        public string CallbackPath { get; set; }
        public string[] Scopes { get; set; }
        public bool SaveTokens { get; set; }

        /// <summary>
        /// 用户数据解析
        /// </summary>
        public OAuthClaimMappings ClaimMappings { get; set; }

        /// <summary>
        /// 远程验证响应的超时时间，单位：秒
        /// </summary>
        public int RemoteAuthenticationTimeout { get; set; } = 900; //15 mins


        /// <summary>
        /// Requires the client id and secret, all three endpoints and at least one scope;
        /// DisplayName, CallbackPath and ClaimMappings are optional.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrWhiteSpace(ClientId) && !string.IsNullOrWhiteSpace(ClientSecret)
                && !string.IsNullOrWhiteSpace(AuthorizationEndpoint) && !string.IsNullOrWhiteSpace(TokenEndpoint)
                && !string.IsNullOrWhiteSpace(UserInformationEndpoint) && !Scopes.IsNullOrEmpty();
        }

        public OAuthOptions CopyToOAuthOptions(string scheme, OAuthOptions options)
        {
            // The resulting principal signs in to IdentityServer4's external cookie scheme.
            options.SignInScheme = IdentityServerConstants.ExternalCookieAuthenticationScheme;
            options.ClientId = ClientId;
            options.ClientSecret = ClientSecret;
            options.AuthorizationEndpoint = AuthorizationEndpoint;
            options.TokenEndpoint = TokenEndpoint;
            options.UserInformationEndpoint = UserInformationEndpoint;
            // Without an explicit path, the scheme name is trimmed and lower-cased: the scheme "
            // GitHub " gives "/signin-github".
            options.CallbackPath = string.IsNullOrWhiteSpace(CallbackPath) ? $"/signin-{scheme.Trim().ToLower()}" : CallbackPath;
            options.SaveTokens = SaveTokens;
            // The default of 900 seconds becomes a 15-minute window.
            options.RemoteAuthenticationTimeout = TimeSpan.FromSeconds(RemoteAuthenticationTimeout);

            if (Scopes?.Any() == true)
            {
                foreach (var scope in Scopes)
                {
                    // Scopes are appended to whatever the options already contain.
                    options.Scope.Add(scope);
                }
            }

            ClaimMappings?.FillCalimActions(options.ClaimActions);

            options.Events.OnRemoteFailure = HandleOnRemoteFailure;
            options.Events.OnCreatingTicket = HandleOnCreatingTicket;

            return options;
        }

        private async Task HandleOnCreatingTicket(OAuthCreatingTicketContext context)
        {
            // Sends a GET to the user-info endpoint with the access token as a Bearer header; a
            // non-success status throws from EnsureSuccessStatusCode.
            var request = new HttpRequestMessage(HttpMethod.Get, context.Options.UserInformationEndpoint);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", context.AccessToken);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            var res = await context.Backchannel.SendAsync(request, context.HttpContext.RequestAborted);
            res.EnsureSuccessStatusCode();

            var json = await res.Content.ReadAsStringAsync();
            using var payload = JsonDocument.Parse(json);
            // The claim actions read from the parsed document, so they must run before the using
            // declaration disposes it at the end of the method.
            context.RunClaimActions(payload.RootElement);
        }

        private async Task HandleOnRemoteFailure(RemoteFailureContext context)
        {
            // Writes a generic error as a JSON 500 response, then HandleResponse
            // stops the default error handling.
            context.Response.StatusCode = 500;
            context.Response.ContentType = "application/json";

            await context.Response.WriteJsonAsync(new { error = "Remote authentication failed." });

            context.HandleResponse();
        }
    }
}
