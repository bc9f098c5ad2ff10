/*
 * Wraps the bare version string as a GraphQL object whose single Version field returns it
 * unchanged.
 */
using GraphQL.Types;

namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL.PublicApi
{
    public class ReportingInfoType : ObjectGraphType<string>
    {
        public ReportingInfoType()
        {
            Name = "ReportingInfo";

            Field<StringGraphType>("Version",
                resolve: context => context.Source);
        }
    }
}
