/*
 * Groups the work for one batch request, covering global filters, pivots to aggregate, filters
 * whose state to refresh and raw tables. It also holds the matching result containers. The
 * result's constructor creates every dictionary and the error list, so callers can add to them
 * without null checks.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Dashboards.Core.ErrorHandling;

namespace GrapeCity.Enterprise.Dashboards.Core.Models
{
    public class PivotBatchTask
    {
        public List<FilterSetting> GlobalFilters { get; set; }
        public List<PivotSetting> PivotsForAggregation { get; set; }
        public List<FilterSetting> FiltersToUpdate { get; set; }
        public List<RawTableDataSetting> Tables {get;set;}
    }
    public class PivotBatchResult {
        /// <summary>
        /// Dictionary keys are strings, and Errors collects ErrorModel entries alongside the
        /// results.
        /// </summary>
        public Dictionary<string, AggregationResult> AggregationResults { get; set; }
        public Dictionary<string, object> FilterStates {get;set;}
        public Dictionary<string, object> TableData {get;set;}
        public List<ErrorModel> Errors {get;set;}

        public PivotBatchResult(): base() {
            this.AggregationResults = new Dictionary<string, AggregationResult>();
            this.FilterStates = new Dictionary<string, object>();
            this.TableData = new Dictionary<string, object>();
            this.Errors = new List<ErrorModel>();
        }
    }
}
