using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of identity_temp_data; columns as the model snapshot lists them.
    /// </summary>
    public class IdentityTempDataModel : BaseStorageModel<IdentityTempDataModel>
    {
        public IdentityTempDataModel()
        {
        }

        public IdentityTempDataModel(string key, byte[] data, DateTime expirationTime)
        {
            Key = key;
            Data = data;
            ExpirationTime = expirationTime;
        }

        [Key] public string Key { get; set; }

        public byte[] Data { get; set; }

        public DateTime ExpirationTime { get; set; }

        /// <inheritdoc />
        public override IdentityTempDataModel ToBizModel()
        {
            return this;
        }
    }
}
