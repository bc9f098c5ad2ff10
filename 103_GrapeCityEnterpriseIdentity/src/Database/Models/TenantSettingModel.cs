/*
 * Stores one settings blob for a tenant as UTF-8 bytes in Settings, addressed by a plugin key and
 * a settings group key. SettingsText offers the same data as a string and caches the decoded text.
 * ToBizModel copies the row into a TenantSettingBizModel with the text already decoded, so holders
 * of the business model never handle bytes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public class TenantSettingModel : BaseStorageModel<TenantSettingBizModel>
    {
        public string Id { get; set; }

        [ForeignKey(nameof(Tenant))]
        public string TenantId { get; set; }

        public string PluginKey { get; set; }

        public string SettingsGroupKey { get; set; }

        public byte[] Settings { get; set; }

        public TenantSettingModel()
        {
            Id = Guid.NewGuid().ToString();
        }

        public TenantSettingModel(string tenantId, string pluginKey, string groupKey, string settings)
        {
            Id = Guid.NewGuid().ToString();
            TenantId = tenantId;
            PluginKey = pluginKey;
            SettingsGroupKey = groupKey;

            // A null or empty string is stored as null, not as an empty byte array.
            Settings = string.IsNullOrEmpty(settings) ? null : Encoding.UTF8.GetBytes(settings);
        }

        [NotMapped]
        public TenantModel Tenant { get; set; }

        private string _settingsText;
        [NotMapped]
        public string SettingsText
        {
            get
            {
                // Decoding repeats on each read while the cache is null, so a row whose Settings
                // is null keeps returning null. Once decoded text is cached, it is returned as it
                // is.
                if (_settingsText == null)
                {
                    _settingsText = Settings == null ? null : Encoding.UTF8.GetString(Settings);
                }
                return _settingsText;
            }
            set
            {
                // Setting "" caches "" while Settings becomes null. This instance then reads back
                // "", but a newly loaded copy of the row reads null.
                _settingsText = value;
                Settings = string.IsNullOrEmpty(value) ? null : Encoding.UTF8.GetBytes(value);
            }
        }

        public override TenantSettingBizModel ToBizModel()
        {
            return new TenantSettingBizModel(this);
        }
    }

    public class TenantSettingBizModel
    {
        public string Id { get; set; }

        public string TenantId { get; set; }

        public string PluginKey { get; set; }

        public string SettingsGroupKey { get; set; }

        public string SettingsText { get; set; }

        public TenantSettingBizModel(TenantSettingModel model)
        {
            Id = model.Id;
            TenantId = model.TenantId;
            PluginKey = model.PluginKey;
            SettingsGroupKey = model.SettingsGroupKey;
            SettingsText = model.SettingsText;
        }
    }
}
