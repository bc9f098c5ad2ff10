/*
 * Carries the state of one COT worker job. Public members without JsonIgnore are serialized with
 * Newtonsoft.Json. The JsonIgnore properties and the private fields hold run-time state only, such
 * as success, failure reason and lock key.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Services;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Server.Dataset.COT
{
    internal class CotWorkerPayloadDetail
    {
        [JsonIgnore] public bool NoNeed { get; set; } = false;
        [JsonIgnore] public bool Succeeded { get; set; } = false;
        public bool AppendData { get; set; }

        public string CotKey { get; set; }

        [JsonIgnore] public string LockKey { get; set; }
        public string PreviousIUCriteria { get; set; }
        public TenantBizModel Tenant { get; set; }
        [JsonIgnore] public string TenantContextValue { get; set; }
        public string[] RequiredTenantProperties { get; set; }
        public string TaskId { get; set; }
        public bool AddSortColumns { get; set; }
        [JsonIgnore] public Envelope<CotSearchEntry> NeedUpdateSearchEntry { get; set; }
        public string ColumnDescription { get; set; }
        /// <summary>
        /// Private, so Newtonsoft's default contract skips it. It is only reachable through the
        /// Get/Set methods below.
        /// </summary>
        private bool _datasetSupportAppendData = false;

        private List<Envelope<CotSearchEntry>> searchEntries = new List<Envelope<CotSearchEntry>>();

        [JsonIgnore]
        public FailReason? FailReason
        {
            get;
            set;
        }

        [JsonIgnore]
        public object FailContext
        {
            get;
            set;
        }

        /// <summary>
        /// Appends to the accumulated list and does not replace it, so repeated calls collect
        /// entries.
        /// </summary>
        public void AddSearchEntry(IEnumerable<Envelope<CotSearchEntry>> envelopes)
        {
            searchEntries.AddRange(envelopes);
        }

        public bool GetDatasetSupportAppendData()
        {
            return _datasetSupportAppendData;
        }

        /// <summary>
        /// Returns the live list, so changes a caller makes to it change this payload too.
        /// </summary>
        public List<Envelope<CotSearchEntry>> GetMasterSearchEntries()
        {
            return searchEntries;
        }

        public void SetDatasetSupportAppendData(bool value)
        {
            _datasetSupportAppendData = value;
        }

        public long RowCount { get; set; } = 0;
    }
}
