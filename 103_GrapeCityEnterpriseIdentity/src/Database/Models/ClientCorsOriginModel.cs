/*
 * Records one allowed CORS origin for a client, one object per origin, linked to the client by
 * ClientId.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public class ClientCorsOriginModel
    {
        public ClientCorsOriginModel()
        {
        }

        /// <summary>
        /// Takes the client id first and the origin second.
        /// </summary>
        public ClientCorsOriginModel(string clientId, string origin)
        {
            ClientId = clientId;
            Origin = origin;
        }

        [ForeignKey("Client")] public string ClientId { get; set; }

        public string Origin { get; set; }

        [NotMapped] public ClientModel Client { get; set; }
    }
}
