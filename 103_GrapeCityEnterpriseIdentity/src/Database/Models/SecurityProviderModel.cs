/*
 * Stores one security provider's record, keyed by its name. Its configuration items are kept as a
 * JSON array string in SettingsText, while callers work with a typed list through Settings. The
 * Settings setter writes the text, and the getter parses the text once and caches the list.
 * ToBizModel returns the same instance, so storage and business code share one object.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using GrapeCity.Enterprise.Identity;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public class SecurityProviderModel : BaseStorageModel<SecurityProviderModel>
    {
        public SecurityProviderModel()
        {
            // New providers start disabled, with Ordinal -1, until a caller sets them.
            Ordinal = -1;
            Enabled = false;
        }

        public SecurityProviderModel(string name) : this()
        {
            ProviderName = name;
        }

        public SecurityProviderModel(string name, string description) : this(name)
        {
            Description = description;
        }

        /// <summary>
        /// settings must not be null, because ToList throws on null. The copy goes through the
        /// Settings setter, so SettingsText is filled as well.
        /// </summary>
        public SecurityProviderModel(string name, IEnumerable<ConfigurationItem> settings) : this(name)
        {
            Settings = settings.ToList();
        }

        [Key]
        public string ProviderName { get; set; }

        [NotMapped]
        public List<ConfigurationItem> Settings
        {
            get
            {
                // Parsing runs only while no list is cached. A null or empty SettingsText gives an
                // empty list, as happens after Settings is set to null.
                if (_settings == null)
                {
                    _settings = new List<ConfigurationItem>();
                    if (!string.IsNullOrEmpty(SettingsText))
                    {
                        var arr = JsonConvert.DeserializeObject<JArray>(SettingsText);
                        foreach (var item in arr)
                        {
                            _settings.Add(item.ToObject<ConfigurationItem>());
                        }
                    }
                }

                return _settings;
            }
            set
            {
                _settings = value;
                // The text matches the list at the moment it is assigned. Items added to that list
                // later reach SettingsText only when Settings is assigned again.
                SettingsText = value == null ? null : JsonConvert.SerializeObject(value);
            }
        }

        [JsonIgnore]
        public string SettingsText { get; set; }


        public string Description { get; set; }

        public int Ordinal { get; set; }

        public bool Enabled { get; set; }

        private List<ConfigurationItem> _settings;

        public override SecurityProviderModel ToBizModel()
        {
            return this;
        }
    }
}
