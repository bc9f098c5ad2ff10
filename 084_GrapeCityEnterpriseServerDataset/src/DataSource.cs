/*
 * Internal record of a stored data source's provider, processing status, extraction state and file
 * name. Clone assigns each of the seven properties into a new instance, so reassigning a property
 * on the copy leaves the original unchanged.
 */
using System;

namespace Grapecity.Enterprise.Server.Dataset
{
    internal class DataSource : ICloneable
    {
        public string DocId { get; set; }

        public bool UseUserContext { get; set; }

        public bool UseMultiTenant { get; set; }

        public string Provider { get; set; }

        public ProcessStatus Status { get; set; }

        public bool Extracted { get; set; }

        public string FileName { get; set; }

        public object Clone() => new DataSource
        {
            DocId = DocId,
            UseUserContext = UseUserContext,
            UseMultiTenant = UseMultiTenant,
            Provider = Provider,
            Status = Status,
            Extracted = Extracted,
            FileName = FileName
        };
    }
}
