using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider.Configuration;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of external_login_providers; columns as the model snapshot lists them.
    /// </summary>
    public class ExternalLoginProviderModel : BaseStorageModel<ExternalLoginProviderModel>
    {
        public ExternalLoginProviderModel()
        {
        }

        public ExternalLoginProviderModel(string providerName, string description)
        {
            ProviderName = providerName;
            Description = description;
        }

        [Key] public string ProviderName { get; set; }

        public DateTime? DataSyncingTime { get; set; }

        public string Description { get; set; }

        [JsonIgnore]
        public string SettingsText { get; set; }

        /// <summary>
        /// The provider's settings, kept as JSON in SettingsText.
        /// </summary>
        [NotMapped]
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<ConfigurationItem> Settings
        {
            get => string.IsNullOrEmpty(SettingsText) ? new List<ConfigurationItem>() : JsonConvert.DeserializeObject<List<ConfigurationItem>>(SettingsText);
            set => SettingsText = value == null ? null : JsonConvert.SerializeObject(value);
        }

        /// <inheritdoc />
        public override ExternalLoginProviderModel ToBizModel()
        {
            return this;
        }
    }
}
