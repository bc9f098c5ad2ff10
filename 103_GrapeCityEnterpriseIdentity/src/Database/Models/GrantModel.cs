using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IdentityServer4.Models;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// A persisted grant of the token server (codes, reference and refresh tokens, consents).
    /// </summary>
    public class GrantModel : BaseStorageModel<GrantModel>
    {
        public GrantModel()
        {
        }

        public GrantModel(PersistedGrant grant)
        {
            Key = grant.Key;
            Update(grant);
        }

        /// <summary>
        /// Copies every value but the key from the token server's grant.
        /// </summary>
        public void Update(PersistedGrant grant)
        {
            Type = grant.Type;
            SubjectId = grant.SubjectId;
            ClientId = grant.ClientId;
            CreationTime = grant.CreationTime;
            Expiration = grant.Expiration;
            Data = grant.Data;
        }

        public PersistedGrant ToPersistedGrant()
        {
            return new PersistedGrant
            {
                Key = Key,
                Type = Type,
                SubjectId = SubjectId,
                ClientId = ClientId,
                CreationTime = CreationTime,
                Expiration = Expiration,
                Data = Data
            };
        }

        [Key] public string Key { get; set; }

        public string ClientId { get; set; }

        public DateTime CreationTime { get; set; }

        [MaxLength(1048576)] public string Data { get; set; }

        public DateTime? Expiration { get; set; }

        public string SubjectId { get; set; }

        public string Type { get; set; }

        /// <inheritdoc />
        public override GrantModel ToBizModel()
        {
            return this;
        }
    }
}
