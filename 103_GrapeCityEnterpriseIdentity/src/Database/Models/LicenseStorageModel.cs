using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of stnfc; columns as the model snapshot lists them.
    /// </summary>
    [Table("stnfc")]
    public class LicenseStorageModel : BaseStorageModel<LicenseStorageModel>
    {
        [Key] [Column("ffz")] public string Key { get; set; }

        [Column("c2a4s5")] public string Content { get; set; }

        [Column("vew3x")] public string CreationDateStr { get; set; }

        /// <inheritdoc />
        public override LicenseStorageModel ToBizModel()
        {
            return this;
        }
    }
}
