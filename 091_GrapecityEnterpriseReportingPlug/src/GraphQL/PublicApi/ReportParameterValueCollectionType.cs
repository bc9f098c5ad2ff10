/*
 * GraphQL output type over a ParameterValidValueCollection whose Values list is shown as
 * ReportParameterValue objects, each with a label and a value.
 */
using GraphQL;
using GraphQL.DataLoader;
using GraphQL.Types;
using GraphQL.Utilities.Federation;
using Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Reports;

namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL.PublicApi; 

public class ReportParameterValueCollectionType : ObjectGraphType<ParameterValidValueCollection>
{
    public ReportParameterValueCollectionType()
    {
        Name = "ReportParameterValueCollection";
        Field<ListGraphType<ReportParameterValueType>>("Values", resolve: context => context.Source.Values);
    }
}
