using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Security.Claims;
using GrapeCity.Enterprise.Identity.Services;
using IdentityServer4.Models;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// A stored token server client with its child rows (grant types, scopes, claims, origins, addresses,
    /// identity provider restrictions). Numeric columns hold the token server's enum values.
    /// </summary>
    public class ClientModel : BaseStorageModel<ClientBizModel>
    {
        public ClientModel()
        {
            // Defaults of the token server's own Client.
            Enabled = true;
            ProtocolType = "oidc";
            RequireClientSecret = true;
            ClientSecret = SecretGenerator.ConstSecret;
            RequireConsent = false;
            AllowRememberConsent = true;
            EnableLocalLogin = true;
            IdentityTokenLifetime = 300;
            AccessTokenLifetime = 3600;
            AuthCodeLifetime = 300;
            AbsoluteRefreshTokenLifetime = 2592000;
            SlidingRefreshTokenLifetime = 1296000;
            RefreshTokenUsage = (int)TokenUsage.OneTimeOnly;
            RefreshTokenExpirationType = (int)TokenExpiration.Absolute;
            AccessTokenType = (int)IdentityServer4.Models.AccessTokenType.Jwt;
            AllowAccessTokenViaBrowser = true;
            CreationTime = DateTime.UtcNow;
        }

        public ClientModel(string clientId, string clientName) : this()
        {
            ClientId = clientId;
            ClientName = clientName;
        }

        [Key] public string ClientId { get; set; }

        [Column("abs_refresh_token_lifetime")] public int AbsoluteRefreshTokenLifetime { get; set; }

        public int AccessTokenLifetime { get; set; }

        public int AccessTokenType { get; set; }

        public bool AllowAccessTokenViaBrowser { get; set; }

        public bool AllowOfflineAccess { get; set; }

        public bool AllowPlainTextPkce { get; set; }

        public bool AllowRememberConsent { get; set; }

        [Column("always_include_user_claims")] public bool AlwaysIncludeUserClaimsInIdToken { get; set; }

        public bool AlwaysSendClientClaims { get; set; }

        public int AuthCodeLifetime { get; set; }

        [Required] public string ClientName { get; set; }

        [Required] public string ClientSecret { get; set; }

        public string ClientUri { get; set; }

        public DateTime CreationTime { get; set; }

        public string CreatorId { get; set; }

        public string Description { get; set; }

        public bool EnableLocalLogin { get; set; }

        public bool Enabled { get; set; }

        public int IdentityTokenLifetime { get; set; }

        public bool IncludeJwtId { get; set; }

        public string LogoUri { get; set; }

        public bool LogoutSessionRequired { get; set; }

        public string LogoutUri { get; set; }

        public bool PrefixClientClaims { get; set; }

        public string ProtocolType { get; set; }

        public int RefreshTokenExpirationType { get; set; }

        public int RefreshTokenUsage { get; set; }

        public bool RequireClientSecret { get; set; }

        public bool RequireConsent { get; set; }

        public bool RequirePkce { get; set; }

        public int SlidingRefreshTokenLifetime { get; set; }

        [Column("update_token_claims_on_refresh")] public bool UpdateAccessTokenClaimsOnRefresh { get; set; }

        public ICollection<ClientClaimModel> Claims { get; set; }

        public ICollection<ClientCorsOriginModel> AllowedCorsOrigins { get; set; }

        public ICollection<ClientGrantTypeModel> AllowedGrantTypes { get; set; }

        public ICollection<ClientIdPRestrictionModel> IdentityProviderRestrictions { get; set; }

        public ICollection<ClientPostLogoutRedirectUriModel> PostLogoutRedirectUris { get; set; }

        public ICollection<ClientRedirectUriModel> RedirectUris { get; set; }

        public ICollection<ClientScopeModel> AllowedScopes { get; set; }

        /// <summary>
        /// Copies the business model's settings; the key only when asked.
        /// </summary>
        public ClientModel CopyFromBizModel(ClientBizModel model, bool copyKey = true)
        {
            if (copyKey)
            {
                ClientId = model.ClientId;
            }

            ClientName = model.ClientName;
            ClientSecret = string.IsNullOrEmpty(model.ClientSecret) ? ClientSecret : model.ClientSecret;
            Description = model.Description;
            ClientUri = model.ClientUri;
            LogoUri = model.LogoUri;
            Enabled = model.Enabled;
            ProtocolType = model.ProtocolType ?? ProtocolType;
            RequireClientSecret = model.RequireClientSecret;
            RequireConsent = model.RequireConsent;
            AllowRememberConsent = model.AllowRememberConsent;
            RequirePkce = model.RequirePkce;
            AllowPlainTextPkce = model.AllowPlainTextPkce;
            AllowAccessTokenViaBrowser = model.AllowAccessTokenViaBrowser;
            AllowOfflineAccess = model.AllowOfflineAccess;
            AlwaysIncludeUserClaimsInIdToken = model.AlwaysIncludeUserClaimsInIdToken;
            AlwaysSendClientClaims = model.AlwaysSendClientClaims;
            PrefixClientClaims = model.PrefixClientClaims;
            EnableLocalLogin = model.EnableLocalLogin;
            IncludeJwtId = model.IncludeJwtId;
            LogoutUri = model.LogoutUri;
            LogoutSessionRequired = model.LogoutSessionRequired;
            IdentityTokenLifetime = model.IdentityTokenLifetime;
            AccessTokenLifetime = model.AccessTokenLifetime;
            AuthCodeLifetime = model.AuthCodeLifetime;
            AbsoluteRefreshTokenLifetime = model.AbsoluteRefreshTokenLifetime;
            SlidingRefreshTokenLifetime = model.SlidingRefreshTokenLifetime;
            RefreshTokenUsage = model.RefreshTokenUsage;
            RefreshTokenExpirationType = model.RefreshTokenExpirationType;
            UpdateAccessTokenClaimsOnRefresh = model.UpdateAccessTokenClaimsOnRefresh;
            AccessTokenType = model.AccessTokenType;
            return this;
        }

        /// <inheritdoc />
        public override ClientBizModel ToBizModel()
        {
            return new ClientBizModel
            {
                ClientId = ClientId,
                ClientName = ClientName,
                ClientSecret = ClientSecret,
                Description = Description,
                ClientUri = ClientUri,
                LogoUri = LogoUri,
                Enabled = Enabled,
                ProtocolType = ProtocolType,
                RequireClientSecret = RequireClientSecret,
                RequireConsent = RequireConsent,
                AllowRememberConsent = AllowRememberConsent,
                RequirePkce = RequirePkce,
                AllowPlainTextPkce = AllowPlainTextPkce,
                AllowAccessTokenViaBrowser = AllowAccessTokenViaBrowser,
                AllowOfflineAccess = AllowOfflineAccess,
                AlwaysIncludeUserClaimsInIdToken = AlwaysIncludeUserClaimsInIdToken,
                AlwaysSendClientClaims = AlwaysSendClientClaims,
                PrefixClientClaims = PrefixClientClaims,
                EnableLocalLogin = EnableLocalLogin,
                IncludeJwtId = IncludeJwtId,
                LogoutUri = LogoutUri,
                LogoutSessionRequired = LogoutSessionRequired,
                IdentityTokenLifetime = IdentityTokenLifetime,
                AccessTokenLifetime = AccessTokenLifetime,
                AuthCodeLifetime = AuthCodeLifetime,
                AbsoluteRefreshTokenLifetime = AbsoluteRefreshTokenLifetime,
                SlidingRefreshTokenLifetime = SlidingRefreshTokenLifetime,
                RefreshTokenUsage = RefreshTokenUsage,
                RefreshTokenExpirationType = RefreshTokenExpirationType,
                UpdateAccessTokenClaimsOnRefresh = UpdateAccessTokenClaimsOnRefresh,
                AccessTokenType = AccessTokenType,
                CreationTime = CreationTime,
                CreatorId = CreatorId,
                AllowedGrantTypes = AllowedGrantTypes?.Select(g => g.GrantType).ToList() ?? new List<string>(),
                AllowedScopes = AllowedScopes?.Select(s => s.Scope).ToList() ?? new List<string>(),
                Claims = Claims?.ToDictionary(c => c.Type, c => c.Value) ?? new Dictionary<string, string>(),
                AllowedCorsOrigins = AllowedCorsOrigins?.Select(o => o.Origin).ToList() ?? new List<string>(),
                RedirectUris = RedirectUris?.Select(r => r.RedirectUri).ToList() ?? new List<string>(),
                PostLogoutRedirectUris = PostLogoutRedirectUris?.Select(r => r.PostLogoutRedirectUri).ToList() ?? new List<string>(),
                IdentityProviderRestrictions = IdentityProviderRestrictions?.Select(r => r.Provider).ToList() ?? new List<string>(),
            };
        }

        /// <summary>
        /// The token server's form of this client (child rows must be loaded).
        /// </summary>
        public Client ToIdentity4Client() => ToBizModel().ToIdentity4Client();
    }
}
