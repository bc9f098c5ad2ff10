/*
 * Data shapes for a tenant and its named, possibly multivalued property values, filled by
 * deserializing the organization list in TenantService.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services
{
    public class TenantBizModel
    {
        /// <summary>
        /// Defaults to an empty list.
        /// </summary>
        public List<TenantPropValueBizModel> Props { get; set; } = new List<TenantPropValueBizModel>();

        public string Id { get; set; }

        public string Name { get; set; }

        public bool Enabled { get; set; }

        public string Path { get; set; }
    }

    public class TenantPropValueBizModel
    {
        public string Name { get; set; }

        public List<string> Values { get; set; }

        public bool Multivalued { get; set; }
    }
}
