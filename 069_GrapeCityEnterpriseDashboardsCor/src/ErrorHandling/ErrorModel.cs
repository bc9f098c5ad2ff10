/*
 * Describes an error as a numeric code, a message and a dictionary of extra context values. Unless
 * a subclass sets a code, the code is 200000. The too-many-data-points variant uses 200204 and
 * records the pivot setting id.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Dashboards.Core.ErrorHandling
{

    public class ErrorModel
    {
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public IDictionary<string, dynamic> Context { get; set; }

        public ErrorModel()
        {
            ErrorCode = 200000;

            // The context starts empty so subclasses can Add to it at once.
            Context = new Dictionary<string, dynamic>();

        }
    }

    public class AggregationTooManyDataPointsErrorModel : ErrorModel
    {
        public AggregationTooManyDataPointsErrorModel(string pivotSettingId) : base()
        {
            this.ErrorCode = 200204;
            // Add would throw on a duplicate key, but a new instance holds only this one.
            this.Context.Add("PivotSettingId", pivotSettingId);
        }
    }
}
