/*
 * Records one grant type a client may use, one object per grant type, linked to the client by
 * ClientId.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public class ClientGrantTypeModel
    {
        public ClientGrantTypeModel()
        {
        }

        /// <summary>
        /// Takes the client id first and the grant type second, the reverse of the property order.
        /// </summary>
        public ClientGrantTypeModel(string clientId, string grantType)
        {
            ClientId = clientId;
            GrantType = grantType;
        }

        public string GrantType { get; set; }

        [ForeignKey("Client")] public string ClientId { get; set; }

        [NotMapped] public ClientModel Client { get; set; }
    }
}
