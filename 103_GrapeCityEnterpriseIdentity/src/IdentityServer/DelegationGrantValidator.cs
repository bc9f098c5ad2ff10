/*
 * Validates the custom "delegation" extension grant. The caller posts an existing access token in
 * the "token" field, and the token validator checks it. A new grant is then issued for the same
 * subject, carrying that token's claims. A missing token, an invalid token or a missing sub claim
 * each end in invalid_grant.
 */
using IdentityServer4.Models;
using IdentityServer4.Validation;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.IdentityServer
{
    public class DelegationGrantValidator : IExtensionGrantValidator
    {
        private readonly ITokenValidator _validator;

        public DelegationGrantValidator(ITokenValidator validator)
        {
            _validator = validator;
        }

        public string GrantType => "delegation";

        public async Task ValidateAsync(ExtensionGrantValidationContext context)
        {
            var token = context.Request.Raw.Get("token");
            if (string.IsNullOrEmpty(token))
            {
                context.Result = new GrantValidationResult(TokenRequestErrors.InvalidGrant);
                return;
            }

            var validationResult = await _validator.ValidateAccessTokenAsync(token);
            if (validationResult.IsError)
            {
                context.Result = new GrantValidationResult(TokenRequestErrors.InvalidGrant);
                return;
            }

            // get user's identifier
            var sub = validationResult.Claims.FirstOrDefault(c => c.Type == "sub")?.Value;
            if (string.IsNullOrEmpty(sub))
            {
                context.Result = new GrantValidationResult(TokenRequestErrors.InvalidGrant);
                return;
            }

            // The subject and all claims come from the validated token. The identity provider is
            // taken from an "idp" claim matched case-insensitively, unlike the exact "sub" match,
            // and falls back to "local" when absent.
            context.Result = new GrantValidationResult(sub, GrantType, validationResult.Claims, validationResult.Claims.FirstOrDefault(c => c.Type.Equals("idp", StringComparison.OrdinalIgnoreCase))?.Value ?? "local");
        }
    }
}
