/*
 * GraphQL output type over a ParameterDefaultValueCollection that exposes only its Values list.
 */
using GraphQL;
using GraphQL.DataLoader;
using GraphQL.Types;
using GraphQL.Federation.Types;
using GraphQL.Utilities.Federation;
using Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Reports;

namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL.PublicApi; 

public class ReportParameterDefaultValueCollectionType : ObjectGraphType<ParameterDefaultValueCollection>
{
    public ReportParameterDefaultValueCollectionType()
    {
        Name = "ReportParameterDefaultValueCollection";
        // AnyScalarGraphType passes each default value through in its source type, so defaults are
        // not tied to one scalar type.
        Field<ListGraphType<AnyScalarGraphType>>("Values", resolve: context => context.Source.Values);
    }
}
