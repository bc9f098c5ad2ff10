/*
 * Maps a ReportInfoPayload from the internal API onto the ReportInfo GraphQL type, exposing each
 * payload property through its own field.
 */
using GraphQL.Types;
using Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Reports;

namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL.PublicApi
{
    public class ReportInfoType : ObjectGraphType<ReportInfoPayload>
    {
        public ReportInfoType()
        {
            Name = "ReportInfo";

            // Field names keep the payload's PascalCase spelling, so queries must use "Name", not
            // "name".
            Field<StringGraphType>("Name", resolve: context => context.Source.Name);
            Field<StringGraphType>("DisplayType", resolve: context => context.Source.DisplayType);
            Field<StringGraphType>("SizeType", resolve: context => context.Source.SizeType);
            Field<BooleanGraphType>("IsFPL", resolve: context => context.Source.IsFPL);
            // Each element of the parameter list is shaped by ReportParameterType.
            Field<ListGraphType<ReportParameterType>>("Parameters", resolve: context => context.Source.Parameters);
            Field<StringGraphType>("Meta", resolve: context => context.Source.Meta);
        }
    }
}
