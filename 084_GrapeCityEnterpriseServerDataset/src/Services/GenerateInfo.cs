/*
 * Carries one request's inputs from the dataset service to whichever result set provider handles
 * it.
 */
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Dataset.Model;
using System.Collections.Generic;
using System.Security.Claims;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    /// <summary>
    /// The request information used by result set data providers.
    /// </summary>
    internal class GenerateInfo
    {
        /// <summary>
        /// Gives access to stored documents, cached records and, through Services, the dependency
        /// container that providers resolve from.
        /// </summary>
        public IStorageSession Session { get; set; }

        public string DocumentId { get; set; }

        public string DocumentTitle { get; set; }

        /// <summary>
        /// Used for the tenant claim and for the context values in contextual filters.
        /// </summary>
        public IEnumerable<Claim> UserClaims { get; set; }

        public QueryType QueryType { get; set; }

        public string Query { get; set; }

        public Dictionary<string, string[]> Parameters { get; set; }

        public MissParameterHandle MissParameterHandle { get; set; }

        /// <summary>
        /// For the cached dataset provider, null or a value of 0 or less means no row limit.
        /// </summary>
        public int? RowLimit { get; set; }
    }
}
