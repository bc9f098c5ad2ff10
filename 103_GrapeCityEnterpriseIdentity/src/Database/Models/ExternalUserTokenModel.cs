using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of external_user_tokens; columns as the model snapshot lists them.
    /// </summary>
    public class ExternalUserTokenModel : BaseStorageModel<ExternalUserTokenBizModel>
    {
        public ExternalUserTokenModel()
        {
            Id = Guid.NewGuid().ToString();
            CreateTime = DateTime.UtcNow;
        }

        public ExternalUserTokenModel(string userId, string provider, string token, Dictionary<string, string> customParams) : this()
        {
            UserId = userId;
            Provider = provider;
            Token = token;
            CustomParams = customParams;
        }

        /// <summary>
        /// The token, kept as its UTF-8 bytes in TokenData.
        /// </summary>
        [NotMapped]
        public string Token
        {
            get => TokenData == null ? null : Encoding.UTF8.GetString(TokenData);
            set => TokenData = value == null ? null : Encoding.UTF8.GetBytes(value);
        }

        /// <summary>
        /// The parameters the token was got with, kept as JSON bytes in CustomData; null when none.
        /// </summary>
        [NotMapped]
        public Dictionary<string, string> CustomParams
        {
            get => CustomData == null ? null : JsonConvert.DeserializeObject<Dictionary<string, string>>(Encoding.UTF8.GetString(CustomData));
            set => CustomData = value == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
        }

        [Key] public string Id { get; set; }

        public DateTime CreateTime { get; set; }

        public byte[] CustomData { get; set; }

        public string Provider { get; set; }

        public byte[] TokenData { get; set; }

        public string UserId { get; set; }

        /// <inheritdoc />
        public override ExternalUserTokenBizModel ToBizModel()
        {
            return new ExternalUserTokenBizModel
            {
                Id = Id,
                UserId = UserId,
                Provider = Provider,
                Token = Token,
                CustomParams = CustomParams,
                CreateTime = CreateTime
            };
        }
    }
}
