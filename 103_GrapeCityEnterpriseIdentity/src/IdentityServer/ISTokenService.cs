/*
 * Extends the default token service so that issuing an access token first checks the subject, then
 * applies options taken from raw request parameters. When identity resources are requested, the
 * subject needs "sub" and "idp" claims. A user found in the user service must be enabled. An
 * unknown user is accepted only when the "idp" value is not "local" and a security provider loads
 * for it. Any failed check returns null instead of a token.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.SecurityProvider;
using GrapeCity.Enterprise.Identity.Services;
using IdentityServer4;
using IdentityServer4.Configuration;
using IdentityServer4.Models;
using IdentityServer4.Services;
using IdentityServer4.Stores;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.IdentityServer
{
    public class ISTokenService : DefaultTokenService
    {
        private readonly IUserManagementService _userService;
        private readonly ISecurityProviderLoadService _splService;
        private readonly ILogger<ISTokenService> _logger;

        public ISTokenService(IClaimsService claimsProvider, IReferenceTokenStore referenceTokenStore, ITokenCreationService creationService, IHttpContextAccessor contextAccessor, ISystemClock clock, IKeyMaterialService keyMaterialService, IdentityServerOptions options, IUserManagementService userService, ISecurityProviderLoadService splService, ILogger<ISTokenService> logger) : base(claimsProvider, referenceTokenStore, creationService, contextAccessor, clock, keyMaterialService, logger)
        {
            _userService = userService;
            _splService = splService;
            _logger = logger;
        }

        public override async Task<Token> CreateAccessTokenAsync(TokenCreationRequest request)
        {
            // With no resources, null is returned before any claim check or base call.
            if (request.Resources == null)
            {
                return null;
            }

            // 添加自定义校验逻辑
            if (request.Resources.IdentityResources.Any())
            {
                var sub = request.Subject.Claims.FirstOrDefault(c => c.Type.Equals("sub"))?.Value;
                var provider = request.Subject.Claims.FirstOrDefault(c => c.Type.Equals("idp"))?.Value;
                if (string.IsNullOrEmpty(sub) || string.IsNullOrEmpty(provider))
                {
                    return null;
                }

                // The "sub" claim is the lookup key into the user service.
                var user = await _userService.FindAsync(sub);
                if (user == null)
                {
                    // Users from the local provider must exist in the store, while users from an
                    // external provider may be absent if that provider can be loaded.
                    if (provider.Equals("local", StringComparison.OrdinalIgnoreCase))
                    {
                        return null;
                    }
                    else
                    {
                        try
                        {
                            var sp = await _splService.GetProviderAsync(provider);
                            if (sp == null)
                            {
                                return null;
                            }
                        }
                        catch (Exception e)
                        {
                            // A load failure is logged at debug level and handled the same way as
                            // a missing provider.
                            _logger?.LogDebug(e, $"Get security provider '{provider}' failed.");
                            return null;
                        }
                    }
                }
                else if (!user.Enabled)
                {
                    return null;
                }
            }

            // subject scope.
            var scope = request.ValidatedRequest.Raw.Get("sub-scope");

            // access_token 过期时间, at most the client's own lifetime
            var lifetime = request.ValidatedRequest.Raw.Get("access-token-lifetime");
            // For example, with a client lifetime of 3600, "600" becomes 600. "7200" and
            // non-numeric values leave 3600 in place.
            if (int.TryParse(lifetime, out var seconds) && seconds <= request.ValidatedRequest.AccessTokenLifetime)
            {
                request.ValidatedRequest.AccessTokenLifetime = seconds;
            }

            // identity-server 是否生成引用令牌
            string useReference = request.ValidatedRequest.Raw.Get("use-reference");
            // The match is exact and case-sensitive, so "True" keeps the client's token type.
            if (useReference == "true")
            {
                request.ValidatedRequest.AccessTokenType = AccessTokenType.Reference;
            }

            // The base service reads the lifetime and token type set above on the validated
            // request.
            Token token = await base.CreateAccessTokenAsync(request);

            // 按需分配内容.
            if (!string.IsNullOrEmpty(scope))
            {
                // For example, "api1 api2" keeps scope claims api1 and api2. A scope claim api3 is
                // removed, together with any audience named "api3".
                var scopes = scope.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim());
                var removals = token.Claims.Where(c => c.Type == "scope" && !scopes.Contains(c.Value)).ToList();
                removals.ForEach(c =>
            {
                token.Claims.Remove(c);
                token.Audiences.Remove(c.Value);
            });
            }

            if (!string.IsNullOrEmpty(lifetime))
            {
                // This runs whenever the parameter is present. A rejected value therefore sets the
                // token's lifetime back to the unchanged client lifetime.
                token.Lifetime = request.ValidatedRequest.AccessTokenLifetime;
            }

            return token;
        }
    }
}
