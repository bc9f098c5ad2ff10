using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of sdfsdwer; columns as the model snapshot lists them.
    /// </summary>
    [Table("sdfsdwer")]
    public class CustomVisualLicenseStorageModel : BaseStorageModel<CustomVisualLicenseBizModel>
    {
        [Key] [Column("os01v")] public string ID { get; set; }

        [Column("kfxrr")] public string CVID { get; set; }

        [Column("b2ntv")] public string Content { get; set; }

        [Column("kg25m")] public DateTime CreateTime { get; set; }

        [Column("b4efd")] public string ExpirationDateStr { get; set; }

        [Column("v0s1p")] public string LicenseKey { get; set; }

        [Column("jjamj")] public string LicenseType { get; set; }

        [Column("amlyw")] public DateTime ModifyTime { get; set; }

        [Column("tz7k9")] public string Name { get; set; }

        [Column("a1ly5")] public string RegistrationTimeStr { get; set; }

        [Column("ndjdo")] public string Signature { get; set; }

        [Column("fz1ia")] public string Version { get; set; }

        /// <summary>
        /// The stored row of a checked licence; the parsed content is kept in columns too.
        /// </summary>
        public static CustomVisualLicenseStorageModel FromBizModel(CustomVisualLicenseBizModel model)
        {
            var content = model.LicenseContent;
            return new CustomVisualLicenseStorageModel
            {
                ID = Guid.NewGuid().ToString(),
                CVID = content.Id,
                Name = content.Name,
                Version = content.Version,
                LicenseKey = content.LicenseKey,
                LicenseType = content.LicenseType,
                ExpirationDateStr = content.ExpirationDate.ToString("o", CultureInfo.InvariantCulture),
                RegistrationTimeStr = content.RegistrationTime.ToString("o", CultureInfo.InvariantCulture),
                Content = model.Content,
                Signature = model.Signature,
                CreateTime = DateTime.UtcNow,
                ModifyTime = DateTime.UtcNow
            };
        }

        /// <inheritdoc />
        public override CustomVisualLicenseBizModel ToBizModel()
        {
            return new CustomVisualLicenseBizModel
            {
                Content = Content,
                Signature = Signature,
                Validity = CVLicenseValidityType.Valid,
                LicenseContent = string.IsNullOrEmpty(Content) ? null : JsonConvert.DeserializeObject<CVLicenseBizModelContent>(Content)
            };
        }
    }
}
