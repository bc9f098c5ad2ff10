using GrapeCity.Enterprise.Identity.Extensions;
using IdentityServer4;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.OAuth;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Builder;
using GSS.Authentication.CAS.AspNetCore;
using GSS.Authentication.CAS.Validation;
using System.Net.Http;

namespace GrapeCity.Enterprise.Identity.Authentication.SSO
{
    /// <summary>
    /// SSO config. Support CAS, OAuth 2.0 and OpenIdConnect.
    /// </summary>
    public class SSOConfig
    {
        private SSOAuthProtocol? _authProtocol = null;
        private string _authScheme = null;

        /// <summary>
        /// Get or set authentication protocol. The options are "CAS", "OIDC", "OAUTH" and "SAML".
        /// </summary>
        public string AuthenticationProtocol { get; set; }

        /// <summary>
        /// Get or set protocol name shown in front.
        /// </summary>
        public string Scheme { get; set; }

        /// <summary>
        /// Get or set whether this SSO config is disabled.
        /// </summary>
        public bool Disabled { get; set; }

        /// <summary>
        /// Get or set the CAS server url tobe redirected for user signign.
        /// </summary>
        public string CasServerUrlBase { get; set; }

        /// <summary>
        /// Get or set CasServerLogoutUrl
        /// </summary>
        public string CasServerLogoutUrl { get; set; }

        /// <summary>
        /// OpenId connection server. The URL of authority server.
        /// </summary>
        public string Authority { get; set; }

        /// <summary>
        /// MetadataAddress
        /// </summary>
        public string MetadataAddress { get; set; }

        /// <summary>
        /// Get or set client id.
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// Get or set client secret.
        /// </summary>
        public string ClientSecret { get; set; }

        /// <summary>
        /// Get or set scope. 
        /// </summary>
        public List<string> Scopes { get; set; }

        /// <summary>
        /// Get or set the call back api path.
        /// </summary>
        public string CallbackPath { get; set; }

        /// <summary>
        /// Get or set RequireHttpsMetadata.
        /// </summary>
        public bool RequireHttpsMetadata { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to use the PKCE protocol.
        /// </summary>
        public bool UsePkce { get; set; }

        /// <summary>
        /// Gets or sets the URI where the client will be redirected to authenticate.
        /// </summary>
        public string AuthorizationEndpoint { get; set; }

        /// <summary>
        /// Gets or sets the URI the middleware will access to exchange the OAuth token.
        /// </summary>
        public string TokenEndpoint { get; set; }

        /// <summary>
        /// Gets or sets the URI the middleware will access to obtain the user information.
        /// </summary>
        public string UserInformationEndpoint { get; set; }

        /// <summary>
        /// Map user info claims. Key is local claim type, value is remote claim type.
        /// </summary>
        public Dictionary<string, string> ClaimMappings { get; set; }

        #region CAS
        /// <summary>
        /// Enable SLO or not.
        /// </summary>
        public bool EnableSLO { get; set; } = true;

        /// <summary>
        /// Allow unrecognized user or not.
        /// </summary>
        public bool AllowIncognizantUser { get; set; } = true;

        /// <summary>
        /// For demo only, when the current user can be found by “sub” claim value, generate a invalid user name and let the user to supplement the user info.
        /// </summary>
        public bool DuplicateUser { get; set; } = true;

        /// <summary>
        /// The CAS protocol version. Can be 1,2,3. Default is 3.
        /// </summary>
        public int CasProtocolVersion { get; set; } = 3;
        #endregion

        #region OAuth and OIDC
        /// <summary>
        /// ResponseType
        /// </summary>
        public string ResponseType { get; set; } = "code id_token";

        /// <summary>
        /// ResponseMode
        /// </summary>
        public string ResponseMode { get; set; } = "form_post";

        /// <summary>
        /// Get or set GetClaimsFromUserInfoEndpoint
        /// </summary>
        public bool GetClaimsFromUserInfoEndpoint { get; set; } = true;

        /// <summary>
        /// Whether to save the tokens. Default is true.
        /// </summary>
        public bool SaveTokens { get; set; } = true;
        #endregion

        #region Properties
        /// <summary>
        /// AuthProtocol
        /// </summary>
        public SSOAuthProtocol AuthProtocol
        {
            get
            {
                if (_authProtocol == null)
                {
                    // Parsed once and cached; later changes to AuthenticationProtocol are not
                    // seen. Enum.TryParse is case-sensitive here, so "cas" or "Oidc" fall to
                    // UNKNOWN.
                    _authProtocol = Enum.TryParse(this.AuthenticationProtocol, out SSOAuthProtocol authProtocol) ? authProtocol : SSOAuthProtocol.UNKNOWN;
                }

                return _authProtocol.Value;
            }
        }

        /// <summary>
        /// AuthScheme
        /// </summary>
        public string AuthScheme
        {
            get
            {
                if (_authScheme == null)
                {
                    // Cached on first read like AuthProtocol. A blank Scheme falls back to the
                    // protocol default, and SAML or UNKNOWN give an empty string.
                    _authScheme = string.IsNullOrWhiteSpace(this.Scheme) ? GetDefaultAuthScheme() : this.Scheme.Trim();
                }

                return _authScheme;
            }
        }
        #endregion

        #region methods

        private string GetDefaultAuthScheme()
        {
            switch (this.AuthProtocol)
            {
                case SSOAuthProtocol.CAS:
                    return "CAS";
                case SSOAuthProtocol.OIDC:
                    return OpenIdConnectDefaults.DisplayName;
                case SSOAuthProtocol.OAUTH:
                    return OAuthDefaults.DisplayName;
                case SSOAuthProtocol.SAML:
                default:
                    return string.Empty;
            }
        }

        private bool IsValidCasConfig()
        {
            // Only versions 1, 2 and 3 are accepted, matching the validator switch in
            // CopyToCasOptions.
            return !string.IsNullOrWhiteSpace(this.CasServerUrlBase) 
                    && Uri.IsWellFormedUriString(this.CasServerUrlBase, UriKind.Absolute)
                    && this.CasProtocolVersion > 0
                    && this.CasProtocolVersion < 4;
        }

        private bool IsValidOAuthConfig()
        {
            // Unlike the OIDC check, scopes are not required here; CopyToOAuthOptions treats
            // a null Scopes list as empty.
            return !string.IsNullOrWhiteSpace(this.ClientId) 
                    && !string.IsNullOrWhiteSpace(this.ClientSecret)
                    && !string.IsNullOrWhiteSpace(this.AuthorizationEndpoint) 
                    && Uri.IsWellFormedUriString(this.AuthorizationEndpoint, UriKind.Absolute)
                    && !string.IsNullOrWhiteSpace(this.TokenEndpoint) 
                    && Uri.IsWellFormedUriString(this.TokenEndpoint, UriKind.Absolute)
                    && !string.IsNullOrWhiteSpace(this.UserInformationEndpoint) 
                    && Uri.IsWellFormedUriString(this.UserInformationEndpoint, UriKind.Absolute);
        }

        private bool IsValidOidcConfig()
        {
            return !string.IsNullOrWhiteSpace(this.Authority) 
                && Uri.IsWellFormedUriString(this.Authority, UriKind.Absolute)
                && !this.Scopes.IsNullOrEmpty();
        }

        private bool IsValidSamlConfig()
        {
            // SAML is named in the enum but is never considered valid, so it is never wired up.
            return false;
        }

        /// <summary>
        /// Whether the config is valid.
        /// </summary>
        public bool IsValid()
        {
            // A disabled config is invalid whatever its protocol settings.
            if (this.Disabled)
            {
                return false;
            }

            switch (this.AuthProtocol)
            {
                case SSOAuthProtocol.CAS:
                    return IsValidCasConfig();
                case SSOAuthProtocol.OIDC:
                    return IsValidOidcConfig();
                case SSOAuthProtocol.OAUTH:
                    return IsValidOAuthConfig();
                case SSOAuthProtocol.SAML:
                    return IsValidSamlConfig();
                default:
                    return false;
            }
        }

        /// <summary>
        /// Build cas CreatingTicket action
        /// </summary>
        private Func<CasCreatingTicketContext, Task> BuildCasCreatingTicketEvent(IServiceProvider serviceProvider)
        {
            Task handler(CasCreatingTicketContext context)
            {
                string principalName = context.Assertion.PrincipalName;

                if (context.Identity != null)
                {
                    // Each mapping copies every non-blank value of the remote attribute, so a
                    // multi-valued attribute gives several claims of the same type.
                    if (this.ClaimMappings != null && context.Assertion.Attributes != null)
                    {
                        foreach (var claimMapping in ClaimMappings)
                        {
                            var claimType = claimMapping.Key;
                            var remoteAttributeKey = claimMapping.Value;
                            if (context.Assertion.Attributes.ContainsKey(remoteAttributeKey))
                            {
                                var remoteAttributevalues = context.Assertion.Attributes[remoteAttributeKey];
                                foreach (var remoteAttributevalue in remoteAttributevalues)
                                {
                                    if (!string.IsNullOrWhiteSpace(remoteAttributevalue))
                                    {
                                        context.Identity.AddClaim(new Claim(claimType, remoteAttributevalue));
                                    }
                                }
                            }
                        }
                    }

                    // The principal name fills "sub", "name" and ClaimTypes.Name only when no
                    // mapped attribute supplied them, so mappings take priority.
                    if (!context.Identity.HasClaim(c => c.Type == "sub"))
                    {
                        context.Identity.AddClaim(new Claim("sub", principalName));
                    }

                    if (!context.Identity.HasClaim(c => c.Type == "name"))
                    {
                        context.Identity.AddClaim(new Claim("name", principalName));
                    }

                    if (!context.Identity.HasClaim(c => c.Type == ClaimTypes.Name))
                    {
                        context.Identity.AddClaim(new Claim(ClaimTypes.Name, principalName));
                    }
                }

                return Task.CompletedTask;
            }

            // The wrapper adapts the local function to the Func type that the events object
            // expects.
            return (context) => handler(context);
        }

        private Func<OAuthCreatingTicketContext, Task> BuildOAuthCreatingTicketEvent(IServiceProvider serviceProvider)
        {
            return async (context) =>
            {
                // A failed user-info call is logged and swallowed, so the ticket is still created
                // with whatever claims it already had.
                try
                {
                    using (var request = new HttpRequestMessage(HttpMethod.Get, context.Options.UserInformationEndpoint))
                    {
                        request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", context.AccessToken);
                        request.Headers.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                        using (var response = await context.Backchannel.SendAsync(request, context.HttpContext.RequestAborted))
                        {
                            response.EnsureSuccessStatusCode();

                            var responseContent = await response.Content.ReadAsStringAsync();
                            using (var user = JsonDocument.Parse(responseContent))
                            {
                                context.RunClaimActions(user.RootElement);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Failed to retrieve user information. {0}", ex);
                }

                if (context.Identity.IsAuthenticated)
                {
                    Console.WriteLine(context.Principal.Claims);
                }
            };
        }

        private Func<TicketReceivedContext, Task> BuildTicketReceivedEvent(string scheme, IServiceProvider serviceProvider)
        {
            Task handler(TicketReceivedContext context)
            {
                string localReturnUrl = context.ReturnUri;

                var configuration = serviceProvider.GetRequiredService<IConfiguration>();
                // The query returnUrl is read into returnUrl but never used; only
                // context.ReturnUri goes into the redirect.
                string returnUrl = context.Request.Query.TryGetValue("returnUrl", out StringValues returnUri)
                    ? returnUri[0]
                    : "~/";
                string pathBase = configuration["PathBase"];
                if (string.IsNullOrWhiteSpace(pathBase))
                {
                    pathBase = string.Empty;
                }
                else
                {
                    // Slashes and spaces are trimmed and one leading slash is added: " /app/ "
                    // becomes "/app", and "/" becomes empty.
                    pathBase = pathBase.Trim(new char[] { ' ', '/' });
                    pathBase = string.IsNullOrEmpty(pathBase) ? string.Empty : "/" + pathBase;
                }

                // Every external sign-in returns through the account SSO callback, which gets the
                // scheme name and the original return URL.
                context.ReturnUri = $"{pathBase}/account/ssocallback?scheme={scheme}&returnUrl={Uri.EscapeDataString(localReturnUrl ?? string.Empty)}";

                return Task.CompletedTask;
            }

            return (context) => handler(context);
        }

        private async Task DefaultRemoteFailureHandler(RemoteFailureContext context)
        {
            try
            {
                // The failure is logged and a generic JSON body is written with status 500. HandleResponse stops the
                // default failure handling, so no redirect follows.
                Console.WriteLine("Remote authentication failed. {0}", context.Failure);
                string responseJson = JsonConvert.SerializeObject(
                    new Result<string, Exception, AuthenticationProperties>
                        (
                            "Remote authentication failed.",
                            null,
                            null)
                );

                context.Response.StatusCode = 500;
                context.Response.ContentType = "application/json";
                await context.Response.WriteAsync(responseJson);
                context.HandleResponse();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Handle remote failure failed. {0}", ex);
            }
        }
        #endregion

        /// <summary>
        /// Copy config to CasAuthenticationOptions
        /// </summary>
        public CasAuthenticationOptions CopyToCasOptions(IServiceProvider serviceProvider, CasAuthenticationOptions options)
        {
            options.SignInScheme = IdentityServerConstants.ExternalCookieAuthenticationScheme;
            // new Uri throws on a malformed value, so IsValid should be checked before calling
            // this.
            var casBaseUri = new Uri(this.CasServerUrlBase.Trim());
            options.CasServerUrlBase = casBaseUri.ToString();
            options.SaveTokens = this.SaveTokens;
            options.CallbackPath = string.IsNullOrWhiteSpace(CallbackPath) ? "/signin-cas": CallbackPath;

            // If cas protocol is not v3, manual specify the service ticket and validator
            if(this.CasProtocolVersion != 3)
            {
                IServiceTicketValidator validator = null;
                switch (this.CasProtocolVersion)
                {
                    case 1:
                        validator = new Cas10ServiceTicketValidator(options);
                        break;
                    case 2:
                        validator = new Cas20ServiceTicketValidator(options);
                        break;
                }

                options.ServiceTicketValidator = validator;
            }

            options.Events = new CasEvents
            {
                OnCreatingTicket = this.BuildCasCreatingTicketEvent(serviceProvider),
                OnTicketReceived = this.BuildTicketReceivedEvent("CAS", serviceProvider),
                OnRemoteFailure = DefaultRemoteFailureHandler,
            };

            return options;
        }

        /// <summary>
        /// Copy config to OpenIdConnectOptions
        /// </summary>
        public OpenIdConnectOptions CopyToOidcOptions(IServiceProvider serviceProvider, OpenIdConnectOptions options)
        {
            options.SignInScheme = IdentityServerConstants.ExternalCookieAuthenticationScheme;

            options.Authority = this.Authority;
            // RequireHttpsMetadata follows the authority scheme, and the RequireHttpsMetadata
            // property of this config is not used.
            options.RequireHttpsMetadata = this.Authority.StartsWith("https", StringComparison.OrdinalIgnoreCase);
            options.ClientId = this.ClientId;
            options.ClientSecret = this.ClientSecret;
            // Clear drops the handler's default scopes, so only the configured scopes are
            // requested.
            options.Scope.Clear();
            foreach (var scope in this.Scopes)
            {
                options.Scope.Add(scope);
            }
            options.GetClaimsFromUserInfoEndpoint = this.GetClaimsFromUserInfoEndpoint;
            options.SaveTokens = this.SaveTokens;
            options.UsePkce = this.UsePkce;
            options.ResponseType = string.IsNullOrWhiteSpace(this.ResponseType) ? "code id_token" : this.ResponseType;
            options.CallbackPath = string.IsNullOrWhiteSpace(this.CallbackPath) ? "/signin-oidc" : this.CallbackPath;
           
            // Map user attributes
            if (!this.ClaimMappings.IsNullOrEmpty())
            {
                ClaimActionsHelper.FillClaimActions(options.ClaimActions, this.ClaimMappings);
            }

            options.Events = new OpenIdConnectEvents
            {
                OnTicketReceived = this.BuildTicketReceivedEvent(OpenIdConnectDefaults.DisplayName, serviceProvider),
                OnRemoteFailure = DefaultRemoteFailureHandler,
            };

            return options;
        }

        /// <summary>
        /// Copy config to OAuthOptions
        /// </summary>
        public OAuthOptions CopyToOAuthOptions(IServiceProvider serviceProvider, OAuthOptions options)
        {
            options.SignInScheme = IdentityServerConstants.ExternalCookieAuthenticationScheme;

            options.ClientId = this.ClientId;
            options.ClientSecret = this.ClientSecret;
            // Clear runs before the loop, and a null Scopes list adds no scopes.
            options.Scope.Clear();
            foreach (var scope in this.Scopes ?? new List<string>())
            {
                options.Scope.Add(scope);
            }
            options.AuthorizationEndpoint = this.AuthorizationEndpoint;
            options.TokenEndpoint = this.TokenEndpoint;
            options.UserInformationEndpoint = this.UserInformationEndpoint;
            options.CallbackPath = string.IsNullOrWhiteSpace(this.CallbackPath) ? "/signin-oauth" : this.CallbackPath;
            options.SaveTokens = this.SaveTokens;
            options.UsePkce = this.UsePkce;

            // Map user attributes
            if (!this.ClaimMappings.IsNullOrEmpty())
            {
                ClaimActionsHelper.FillClaimActions(options.ClaimActions, this.ClaimMappings);
            }

            options.Events = new OAuthEvents
            {
                OnCreatingTicket = this.BuildOAuthCreatingTicketEvent(serviceProvider),
                OnTicketReceived = this.BuildTicketReceivedEvent(OAuthDefaults.DisplayName, serviceProvider),
                OnRemoteFailure = DefaultRemoteFailureHandler,
            };

            return options;
        }
    }
}
