using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using IdentityServer4.Models;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Business form of a client: the settings plus its child rows as plain values.
    /// </summary>
    public class ClientBizModel
    {
        public string ClientId { get; set; }

        public string ClientName { get; set; }

        public string ClientSecret { get; set; }

        public string Description { get; set; }

        public string ClientUri { get; set; }

        public string LogoUri { get; set; }

        public bool Enabled { get; set; } = true;

        public string ProtocolType { get; set; } = "oidc";

        public bool RequireClientSecret { get; set; } = true;

        public bool RequireConsent { get; set; }

        public bool AllowRememberConsent { get; set; } = true;

        public bool RequirePkce { get; set; }

        public bool AllowPlainTextPkce { get; set; }

        public bool AllowAccessTokenViaBrowser { get; set; }

        public bool AllowOfflineAccess { get; set; }

        public bool AlwaysIncludeUserClaimsInIdToken { get; set; }

        public bool AlwaysSendClientClaims { get; set; }

        public bool PrefixClientClaims { get; set; }

        public bool EnableLocalLogin { get; set; } = true;

        public bool IncludeJwtId { get; set; }

        public string LogoutUri { get; set; }

        public bool LogoutSessionRequired { get; set; }

        public int IdentityTokenLifetime { get; set; } = 300;

        public int AccessTokenLifetime { get; set; } = 3600;

        public int AuthCodeLifetime { get; set; } = 300;

        public int AbsoluteRefreshTokenLifetime { get; set; } = 2592000;

        public int SlidingRefreshTokenLifetime { get; set; } = 1296000;

        public int RefreshTokenUsage { get; set; } = (int)TokenUsage.OneTimeOnly;

        public int RefreshTokenExpirationType { get; set; } = (int)TokenExpiration.Absolute;

        public bool UpdateAccessTokenClaimsOnRefresh { get; set; }

        public int AccessTokenType { get; set; }

        public DateTime CreationTime { get; set; }

        public string CreatorId { get; set; }

        public IEnumerable<string> AllowedGrantTypes { get; set; }

        public IEnumerable<string> AllowedScopes { get; set; }

        public IDictionary<string, string> Claims { get; set; }

        public IEnumerable<string> AllowedCorsOrigins { get; set; }

        public IEnumerable<string> RedirectUris { get; set; }

        public IEnumerable<string> PostLogoutRedirectUris { get; set; }

        public IEnumerable<string> IdentityProviderRestrictions { get; set; }

        /// <summary>
        /// The stored client row (child rows are added separately by the client service).
        /// </summary>
        public ClientModel ToClientModel()
        {
            var model = new ClientModel().CopyFromBizModel(this);
            model.CreationTime = CreationTime == default ? DateTime.UtcNow : CreationTime;
            model.CreatorId = CreatorId;
            return model;
        }

        /// <summary>
        /// The token server's client; the stored secret is compared by its SHA-256 hash.
        /// </summary>
        public Client ToIdentity4Client()
        {
            return new Client
            {
                ClientId = ClientId,
                ClientName = ClientName,
                Description = Description,
                ClientUri = ClientUri,
                LogoUri = LogoUri,
                Enabled = Enabled,
                ProtocolType = ProtocolType,
                ClientSecrets = string.IsNullOrEmpty(ClientSecret) ? new List<Secret>() : new List<Secret> { new Secret(ClientSecret.Sha256()) },
                RequireClientSecret = RequireClientSecret,
                RequireConsent = RequireConsent,
                AllowRememberConsent = AllowRememberConsent,
                RequirePkce = RequirePkce,
                AllowPlainTextPkce = AllowPlainTextPkce,
                AllowAccessTokensViaBrowser = AllowAccessTokenViaBrowser,
                AllowOfflineAccess = AllowOfflineAccess,
                AlwaysIncludeUserClaimsInIdToken = AlwaysIncludeUserClaimsInIdToken,
                AlwaysSendClientClaims = AlwaysSendClientClaims,
                ClientClaimsPrefix = PrefixClientClaims ? "client_" : string.Empty,
                EnableLocalLogin = EnableLocalLogin,
                IncludeJwtId = IncludeJwtId,
                FrontChannelLogoutUri = LogoutUri,
                FrontChannelLogoutSessionRequired = LogoutSessionRequired,
                IdentityTokenLifetime = IdentityTokenLifetime,
                AccessTokenLifetime = AccessTokenLifetime,
                AuthorizationCodeLifetime = AuthCodeLifetime,
                AbsoluteRefreshTokenLifetime = AbsoluteRefreshTokenLifetime,
                SlidingRefreshTokenLifetime = SlidingRefreshTokenLifetime,
                RefreshTokenUsage = (TokenUsage)RefreshTokenUsage,
                RefreshTokenExpiration = (TokenExpiration)RefreshTokenExpirationType,
                UpdateAccessTokenClaimsOnRefresh = UpdateAccessTokenClaimsOnRefresh,
                AccessTokenType = (IdentityServer4.Models.AccessTokenType)AccessTokenType,
                AllowedGrantTypes = AllowedGrantTypes?.ToList() ?? new List<string>(),
                AllowedScopes = AllowedScopes?.ToList() ?? new List<string>(),
                Claims = Claims?.Select(c => new Claim(c.Key, c.Value)).ToList() ?? new List<Claim>(),
                AllowedCorsOrigins = AllowedCorsOrigins?.ToList() ?? new List<string>(),
                RedirectUris = RedirectUris?.ToList() ?? new List<string>(),
                PostLogoutRedirectUris = PostLogoutRedirectUris?.ToList() ?? new List<string>(),
                IdentityProviderRestrictions = IdentityProviderRestrictions?.ToList() ?? new List<string>(),
            };
        }
    }
}
