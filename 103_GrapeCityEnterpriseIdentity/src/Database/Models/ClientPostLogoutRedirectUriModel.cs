using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of client_logout_redirect_uris; columns as the model snapshot lists them.
    /// </summary>
    [Table("client_logout_redirect_uris")]
    public class ClientPostLogoutRedirectUriModel : BaseStorageModel<ClientPostLogoutRedirectUriModel>
    {
        public ClientPostLogoutRedirectUriModel()
        {
        }

        public ClientPostLogoutRedirectUriModel(string clientId, string postLogoutRedirectUri)
        {
            ClientId = clientId;
            PostLogoutRedirectUri = postLogoutRedirectUri;
        }

        public string ClientId { get; set; }

        public string PostLogoutRedirectUri { get; set; }

        public ClientModel Client { get; set; }

        /// <inheritdoc />
        public override ClientPostLogoutRedirectUriModel ToBizModel()
        {
            return this;
        }
    }
}
