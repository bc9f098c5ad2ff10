using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of client_scopes; columns as the model snapshot lists them.
    /// </summary>
    public class ClientScopeModel : BaseStorageModel<ClientScopeModel>
    {
        public ClientScopeModel()
        {
        }

        public ClientScopeModel(string clientId, string scope)
        {
            ClientId = clientId;
            Scope = scope;
        }

        public string ClientId { get; set; }

        public string Scope { get; set; }

        public ClientModel Client { get; set; }

        /// <inheritdoc />
        public override ClientScopeModel ToBizModel()
        {
            return this;
        }
    }
}
