/*
 * Join record that links an API resource to an API scope by their two names. It is stored through
 * BaseStorageModel and serves as its own business model.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public class ApiResourceScopeModel : BaseStorageModel<ApiResourceScopeModel>
    {
        [ForeignKey("ApiResource")] public string ApiResourceName { get; set; }

        [ForeignKey("ApiScope")] public string ApiScopeName { get; set; }

        public ApiResourceScopeModel()
        {
        }

        /// <summary>
        /// Sets only the two names; the ApiResource and ApiScope navigation properties stay null.
        /// </summary>
        public ApiResourceScopeModel(string apiResourceName, string scopeName)
        {
            ApiResourceName = apiResourceName;
            ApiScopeName = scopeName;
        }

        [NotMapped] public ApiResourceModel ApiResource { get; set; }

        [NotMapped] public ApiScopeModel ApiScope { get; set; }

        /// <inheritdoc />
        public override ApiResourceScopeModel ToBizModel()
        {
            // There is no separate business shape, so the storage object itself is handed back.
            return this;
        }
    }
}
