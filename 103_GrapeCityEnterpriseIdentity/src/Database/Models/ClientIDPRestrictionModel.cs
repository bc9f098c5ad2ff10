/*
 * Records one identity provider a client is restricted to, one object per provider, linked by
 * ClientId.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Sets the table name explicitly to client_idp_restrictions instead of leaving it to be
    /// derived from the class name.
    /// </summary>
    [Table("client_idp_restrictions")]
    public class ClientIdPRestrictionModel
    {
        public ClientIdPRestrictionModel()
        {
        }

        public ClientIdPRestrictionModel(string clientId, string provider)
        {
            ClientId = clientId;
            Provider = provider;
        }

        [ForeignKey("Client")] public string ClientId { get; set; }

        public string Provider { get; set; }

        [NotMapped] public ClientModel Client { get; set; }
    }
}
