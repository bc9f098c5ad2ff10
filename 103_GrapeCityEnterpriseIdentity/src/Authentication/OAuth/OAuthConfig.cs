/*
 * Holds the settings for one OAuth 2.0 provider and copies them onto ASP.NET Core OAuthOptions for
 * a named scheme. IsValid requires client credentials, all three endpoints and at least one scope.
 * CopyToOAuthOptions signs in through IdentityServer's external cookie scheme, derives a callback
 * path from the scheme when none is set, adds scopes, registers claim actions from ClaimMappings
 * and wires two events. At sign-in, HandleOnCreatingTicket fetches the user-information JSON with
 * the access token and runs those claim actions on it. HandleOnRemoteFailure turns a remote
 * failure into a JSON 500 response.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Text.Json;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Extensions;
using IdentityServer4;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.OAuth;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Identity.Authentication.OAuth
{
    public class OAuthConfig
    {
        #region  Members
        /// <summary>
        /// Measured in seconds and converted with TimeSpan.FromSeconds, so 900 means 15 minutes.
        /// </summary>
        public int RemoteAuthenticationTimeout { get; set; } = 900;
        public string DisplayName { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string AuthorizationEndpoint { get; set; }
        public string TokenEndpoint { get; set; }
        public string UserInformationEndpoint { get; set; }
        public string CallbackPath { get; set; }
        public string[] Scopes { get; set; }
        public bool SaveTokens { get; set; }
        public OAuthClaimMappings ClaimMappings { get; set; }
        #endregion

        /// <summary>
        /// Checks only that the values are non-blank, not that the endpoints are well-formed URIs.
        /// CallbackPath and ClaimMappings are optional.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrWhiteSpace(this.ClientId)
                && !string.IsNullOrWhiteSpace(this.ClientSecret)
                && !string.IsNullOrWhiteSpace(this.AuthorizationEndpoint)
                && !string.IsNullOrWhiteSpace(this.TokenEndpoint)
                && !string.IsNullOrWhiteSpace(this.UserInformationEndpoint)
                && !this.Scopes.IsNullOrEmpty();
        }

        /// <summary>
        /// Mutates the given options and returns the same instance. The scheme must be non-null
        /// when CallbackPath is blank, because it is trimmed.
        /// </summary>
        public OAuthOptions CopyToOAuthOptions(string scheme, OAuthOptions options)
        {
            options.SignInScheme = IdentityServerConstants.ExternalCookieAuthenticationScheme;
            options.ClientId = this.ClientId;
            options.ClientSecret = this.ClientSecret;
            options.AuthorizationEndpoint = this.AuthorizationEndpoint;
            options.TokenEndpoint = this.TokenEndpoint;
            options.UserInformationEndpoint = this.UserInformationEndpoint;
            // For example, scheme " GitHub " with no CallbackPath gives "/signin-github".
            options.CallbackPath = string.IsNullOrWhiteSpace(this.CallbackPath) ? "/signin-" + scheme.Trim().ToLower() : this.CallbackPath;
            options.SaveTokens = this.SaveTokens;
            options.RemoteAuthenticationTimeout = TimeSpan.FromSeconds(this.RemoteAuthenticationTimeout);
            if (this.Scopes != null && this.Scopes.Any())
            {
                // Scopes are added to whatever options.Scope already holds, since the collection
                // is not cleared first.
                foreach (var scope in Scopes)
                {
                    options.Scope.Add(scope);
                }
            }
            // Map user attributes
            if (this.ClaimMappings != null)
            {
                this.ClaimMappings.FillCalimActions(options.ClaimActions);
            }

            // Assigning these replaces any handlers already set on options.Events for these two
            // events.
            options.Events.OnRemoteFailure = HandleOnRemoteFailure;
            options.Events.OnCreatingTicket = HandleOnCreatingTicket;
            return options;
        }

        private async Task HandleOnCreatingTicket(OAuthCreatingTicketContext context)
        {
            // The endpoint is read from context.Options, meaning the value copied onto the options
            // above.
            using (var request = new HttpRequestMessage(HttpMethod.Get, context.Options.UserInformationEndpoint))
            {
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", context.AccessToken);
                request.Headers.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                using (var response = await context.Backchannel.SendAsync(request, context.HttpContext.RequestAborted))
                {
                    // A non-success status throws, and the exception propagates out of the event.
                    response.EnsureSuccessStatusCode();

                    var responseContent = await response.Content.ReadAsStringAsync();
                    // The document is disposed after RunClaimActions returns, so the claim actions
                    // must read their values from RootElement within this block.
                    using (var user = JsonDocument.Parse(responseContent))
                    {
                        context.RunClaimActions(user.RootElement);
                    }
                }
            }
        }

        private async Task HandleOnRemoteFailure(RemoteFailureContext context)
        {
            try
            {
                // The failure is logged here; the browser gets only a generic message.
                Console.WriteLine("Remote authentication failed. {0}", context.Failure);
                // The serialized body carries a fixed message rather than context.Failure.
                string responseJson = JsonConvert.SerializeObject(
                    new Result<string, Exception, AuthenticationProperties>
                        (
                            "Remote authentication failed.",
                            new Exception("Remote authentication failed."),
                            null)
                );

                context.Response.StatusCode = 500;
                context.Response.ContentType = "application/json";
                await context.Response.WriteAsync(responseJson);
                // HandleResponse stops the handler's default failure processing after the JSON
                // body is written.
                context.HandleResponse();
            }
            catch
            {

            }
        }
    }
}
