/*
 * A plain record of a token id together with its user name, provider, tenant id and creation time.
 */
using System;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public class Token
    {
        public string Id { get; set; }
        public string Username { get; set; }
        public string Provider { get; set; }
        public string TenantId { get; set; }
        public DateTime Creation { get; set; }
    }
}
