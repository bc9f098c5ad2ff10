/*
 * Holds one claim type and value attached to a client, linked by ClientId.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public class ClientClaimModel
    {
        public ClientClaimModel()
        {
        }

        /// <summary>
        /// Leaves ClientId null; the three-argument constructor chains here for Type and Value and
        /// then sets it.
        /// </summary>
        public ClientClaimModel(string type, string value)
        {
            Type = type;
            Value = value;
        }

        public ClientClaimModel(string clientId, string type, string value) : this(type, value)
        {
            ClientId = clientId;
        }

        public string Type { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// The ForeignKey attribute names the Client property as the navigation that this id
        /// belongs to.
        /// </summary>
        [ForeignKey("Client")] public string ClientId { get; set; }

        [NotMapped] public ClientModel Client { get; set; }
    }
}
