/*
 * Shows a ParameterValidationResultDTO as a key/value pair: Key is the parameter name and Value is
 * its validation result.
 */
using GraphQL.Types;

namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL.PublicApi; 

public class ReportParameterValueResponseType : ObjectGraphType<ParameterValidationResultDTO>
{
    public ReportParameterValueResponseType()
    {
        // The schema name is ReportParametersValidationResult, not the class name.
        Name = "ReportParametersValidationResult";

        Field<StringGraphType>("Key", resolve: context => context.Source.ParameterName);
        Field<ReportParameterValidationResultType>("Value", resolve: context => context.Source.ValidationResult);
    }
}
