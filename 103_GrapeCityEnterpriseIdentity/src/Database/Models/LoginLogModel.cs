using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of login_logs; columns as the model snapshot lists them.
    /// </summary>
    public class LoginLogModel : BaseStorageModel<LoginLogModel>
    {
        public LoginLogModel()
        {
            Id = Guid.NewGuid().ToString();
        }

        [Key] public string Id { get; set; }

        public int ErrorCount { get; set; }

        public DateTime LastTryTimeUTC { get; set; }

        public string ProviderId { get; set; }

        public string Username { get; set; }

        /// <inheritdoc />
        public override LoginLogModel ToBizModel()
        {
            return this;
        }
    }
}
