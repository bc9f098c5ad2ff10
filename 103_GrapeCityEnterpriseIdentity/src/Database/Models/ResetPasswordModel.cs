using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of reset_password_histories; columns as the model snapshot lists them.
    /// </summary>
    public class ResetPasswordModel : BaseStorageModel<ResetPasswordModel>
    {
        public ResetPasswordModel()
        {
        }

        /// <summary>
        /// A new request gets a fresh id and code and is valid for one day from now.
        /// </summary>
        public ResetPasswordModel(string email, string userId)
        {
            Id = Guid.NewGuid().ToString();
            Code = Guid.NewGuid().ToString("N");
            Email = email;
            UserId = userId;
            CreationTime = DateTime.UtcNow;
            ExpireTime = CreationTime.AddDays(1);
        }

        [Key] public string Id { get; set; }

        [Required] public string Code { get; set; }

        public DateTime? ConfirmTime { get; set; }

        public DateTime CreationTime { get; set; }

        [Required] public string Email { get; set; }

        public DateTime ExpireTime { get; set; }

        public string UserId { get; set; }

        /// <inheritdoc />
        public override ResetPasswordModel ToBizModel()
        {
            return this;
        }
    }
}
