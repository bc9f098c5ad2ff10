/*
 * Exceptions with no message or data, told apart only by their type.
 */
using System;

namespace GrapeCity.Enterprise.Dashboards.Core.Models
{
    public class AggregationExceptionBase : Exception {
        public AggregationExceptionBase():base() {}
    }
    public class TooManyDataPointsException: AggregationExceptionBase {
        public TooManyDataPointsException():base() {}
    }
}
