/*
 * Internal record of a dataset's processing status, indexing, multi-tenant and incremental-update
 * flags and tenant context properties. Clone assigns all seven properties into a new instance.
 */
using System;

namespace Grapecity.Enterprise.Server.Dataset
{
    internal class Dataset : ICloneable
    {
        public string DocId { get; set; }

        public ProcessStatus Status { get; set; }

        public bool Indexed { get; set; }

        public bool IsMultiTenant { get; set; }

        /// <summary>
        /// 是否支持批量更新
        /// </summary>
        public bool SupportIncreUpdate { get; set; }

        public string TenantContextProperties { get; set; }
        /// <summary>
        /// Nullable, so null is a third state apart from true and false, and Clone carries it over
        /// unchanged.
        /// </summary>
        public bool? HasContextualFilters { get; set; }

        public object Clone()
        {
            return new Dataset
            {
                DocId = DocId,
                Status = Status,
                Indexed = Indexed,
                IsMultiTenant = IsMultiTenant,
                SupportIncreUpdate = SupportIncreUpdate,
                TenantContextProperties = TenantContextProperties,
                HasContextualFilters = HasContextualFilters
            };
        }
    }
}
