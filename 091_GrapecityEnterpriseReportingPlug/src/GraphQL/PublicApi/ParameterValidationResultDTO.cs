/*
 * Pairs a parameter name with its validation result; ReportParameterValueResponseType exposes
 * these as Key and Value.
 */
using Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Reports;

namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL.PublicApi;

public class ParameterValidationResultDTO
{
    public string ParameterName { get; set; }
    public ParameterValidationResult ValidationResult { get; set; }
}
