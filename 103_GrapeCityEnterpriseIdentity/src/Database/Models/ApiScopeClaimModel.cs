/*
 * Attaches one claim type to an API scope by the scope's name, with one object per claim.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public class ApiScopeClaimModel
    {
        public ApiScopeClaimModel()
        {

        }

        /// <summary>
        /// Takes the scope name first and the claim type second.
        /// </summary>
        public ApiScopeClaimModel(string apiScopeName, string claim)
        {
            Type = claim;
            ApiScopeName = apiScopeName;
        }

        [ForeignKey("ApiScope")]
        public string ApiScopeName { get; set; }

        public string Type { get; set; }

        [NotMapped]
        public ApiScopeModel ApiScope { get; set; }
    }
}
