/*
 * Wraps a job identifier string as a GraphQL object whose jobId field resolves to that string
 * itself.
 */
using GraphQL.Types;

namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL.PublicApi;

public class RenderingStartedResponse : ObjectGraphType<string>
{
    public RenderingStartedResponse()
    {
        Name = "RenderingStartedResponse";
        Field<StringGraphType>("jobId", resolve: context => context.Source);
    }
}
