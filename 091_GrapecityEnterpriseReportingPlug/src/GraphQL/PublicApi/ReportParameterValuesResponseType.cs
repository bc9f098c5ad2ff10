/*
 * Wraps a list of ParameterValidationResultDTO as one object whose Parameters field returns that
 * list, each item shown as a key/value validation result.
 */
using System.Collections.Generic;
using GraphQL.Types;

namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL.PublicApi; 

public class ReportParameterValuesResponseType : ObjectGraphType<List<ParameterValidationResultDTO>>
{
    public ReportParameterValuesResponseType()
    {
        Name = "ReportParameterValuesResponse";

        Field<ListGraphType<ReportParameterValueResponseType>>("Parameters", resolve: context => context.Source);
    }
}
