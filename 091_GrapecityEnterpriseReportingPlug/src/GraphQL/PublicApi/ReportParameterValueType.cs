/*
 * GraphQL output type for one ParameterValidValueDescriptor, exposing its display label and its
 * value.
 */
using GraphQL;
using GraphQL.DataLoader;
using GraphQL.Types;
using GraphQL.Federation.Types;
using GraphQL.Utilities.Federation;
using Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Reports;

namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL.PublicApi; 

public class ReportParameterValueType : ObjectGraphType<ParameterValidValueDescriptor>
{
    public ReportParameterValueType()
    {
        Name = "ReportParameterValue";
        Field<StringGraphType>("Label", resolve: context => context.Source.Label);
        // AnyScalarGraphType keeps whatever scalar type the source value holds instead of forcing
        // it to a string.
        Field<AnyScalarGraphType>("Value", resolve: context => context.Source.Value);
    }
}
