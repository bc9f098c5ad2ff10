/*
 * Carries an API resource as flat strings and turns it into an ApiResourceModel. It can build a
 * new model or overwrite an existing one in place. In both cases the secrets and user claims are
 * rebuilt from the string arrays, and each one is tagged with this object's Name.
 */
using System.Linq;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public class ApiResourceBizModel
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public bool Enabled { get; set; }

        public bool Required { get; set; }

        public string[] Scopes { get; set; }

        public string[] ApiSecrets { get; set; }

        public string[] UserClaims { get; set; }

        /// <summary>
        /// Builds a fresh model. ApiSecrets and UserClaims must be non-null, because Select on a
        /// null array throws.
        /// </summary>
        public ApiResourceModel ToApiResourceModel()
        {
            return new ApiResourceModel(Name, DisplayName, Description)
            {
                Required = Required,
                Enabled = Enabled,
                ApiSecrets = ApiSecrets.Select(s => new ApiSecretModel(Name, s)).ToList(),
                UserClaims = UserClaims.Select(c => new ApiResourceClaimModel(Name, c)).ToList()
            };
        }

        /// <summary>
        /// Overwrites every copied field on the passed model, replaces its secret and claim lists
        /// with new lists, and returns the same instance rather than a copy.
        /// </summary>
        public ApiResourceModel FillApiResourceModel(ApiResourceModel model)
        {
            model.Name = Name;
            model.DisplayName = DisplayName;
            model.Description = Description;
            model.Required = Required;
            model.Enabled = Enabled;
            model.ApiSecrets = ApiSecrets.Select(s => new ApiSecretModel(Name, s)).ToList();
            model.UserClaims = UserClaims.Select(c => new ApiResourceClaimModel(Name, c)).ToList();
            return model;
        }
    }
}
