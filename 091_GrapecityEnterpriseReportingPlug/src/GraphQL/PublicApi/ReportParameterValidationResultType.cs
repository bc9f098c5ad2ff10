/*
 * GraphQL output type for one parameter's validation outcome: its valid value descriptors and its
 * current values as strings.
 */
using GraphQL.Types;
using Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Reports;

namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL.PublicApi; 

public class ReportParameterValidationResultType : ObjectGraphType<ParameterValidationResult>
{
    public ReportParameterValidationResultType()
    {
        Name = "ReportParameterValidationResult";
        // Reuses ReportParameterValueType, so each valid value carries a Label and an untyped
        // Value.
        Field<ListGraphType<ReportParameterValueType>>("ValidValues", resolve: context => context.Source.ValidValues);
        Field<ListGraphType<StringGraphType>>("Values", resolve: context => context.Source.Values);
    }
}
