/*
 * Exposes an export result to GraphQL as the ExportResult object, whose ResultUrl and
 * VerificationUrl string fields are read straight from the payload.
 */
using GraphQL.Types;
using Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Export;

namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL.PublicApi
{
    public class ExportResultType : ObjectGraphType<ExportResultPayload>
    {
        public ExportResultType()
        {
            Name = "ExportResult";
            Field<StringGraphType>("ResultUrl", resolve: context => context.Source.ResultUrl);
            Field<StringGraphType>("VerificationUrl", resolve: context => context.Source.VerificationUrl);
        }
    }
}
