using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of google_data; columns as the model snapshot lists them.
    /// </summary>
    public class GoogleDataModel : BaseStorageModel<GoogleDataModel>
    {
        [Key] public string Key { get; set; }

        [MaxLength(8000)] public string Data { get; set; }

        /// <inheritdoc />
        public override GoogleDataModel ToBizModel()
        {
            return this;
        }
    }
}
