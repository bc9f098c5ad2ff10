using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of client_redirect_uris; columns as the model snapshot lists them.
    /// </summary>
    public class ClientRedirectUriModel : BaseStorageModel<ClientRedirectUriModel>
    {
        public ClientRedirectUriModel()
        {
        }

        public ClientRedirectUriModel(string clientId, string redirectUri)
        {
            ClientId = clientId;
            RedirectUri = redirectUri;
        }

        public string ClientId { get; set; }

        public string RedirectUri { get; set; }

        public ClientModel Client { get; set; }

        /// <inheritdoc />
        public override ClientRedirectUriModel ToBizModel()
        {
            return this;
        }
    }
}
