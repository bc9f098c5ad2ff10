using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Identity.Models;

namespace GrapeCity.Enterprise.Identity.Exceptions
{
    /// <summary>
    /// The tenant a user signs in to does not exist.
    /// </summary>
    public class TenantDoesNotExistException : Exception
    {
        public TenantDoesNotExistException(string tenantId, string tenantPath = null)
            : base($"Tenant '{tenantId ?? tenantPath}' does not exist.")
        {
            TenantId = tenantId;
            TenantPath = tenantPath;
        }

        public string TenantId { get; }

        public string TenantPath { get; }
    }

    /// <summary>
    /// The user signing in is not a member of the tenant asked for.
    /// </summary>
    public class UserDoesNotBelongToTenantException : Exception
    {
        public UserDoesNotBelongToTenantException(string userId, string tenantId, string userName, string tenantPath)
            : base($"User '{userName}' does not belong to tenant '{tenantPath ?? tenantId}'.")
        {
            UserId = userId;
            TenantId = tenantId;
            UserName = userName;
            TenantPath = tenantPath;
        }

        public string UserId { get; }

        public string TenantId { get; }

        public string UserName { get; }

        public string TenantPath { get; }
    }

    /// <summary>
    /// No token could be made for a sign-in.
    /// </summary>
    public class TokenGenerateFailedException : Exception
    {
        public TokenGenerateFailedException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Tenant property values failed their checks.
    /// </summary>
    public class InvalidTenantPropValueModelsException : Exception
    {
        public InvalidTenantPropValueModelsException(IEnumerable<InvalidTenantPropValueModel> invalidModels)
            : base("Invalid tenant property values detected.")
        {
            InvalidModels = invalidModels;
        }

        public IEnumerable<InvalidTenantPropValueModel> InvalidModels { get; }
    }

    /// <summary>
    /// A stored record that must exist was not found.
    /// </summary>
    public class RecordNotFoundException : Exception
    {
        public RecordNotFoundException(string message) : base(message)
        {
        }
    }
}
