using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of api_resource_claims; columns as the model snapshot lists them.
    /// </summary>
    public class ApiResourceClaimModel : BaseStorageModel<ApiResourceClaimModel>
    {
        public ApiResourceClaimModel()
        {
        }

        public ApiResourceClaimModel(string apiResourceName, string type)
        {
            ApiResourceName = apiResourceName;
            Type = type;
        }

        public string ApiResourceName { get; set; }

        public string Type { get; set; }

        public ApiResourceModel ApiResource { get; set; }

        /// <inheritdoc />
        public override ApiResourceClaimModel ToBizModel()
        {
            return this;
        }
    }
}
