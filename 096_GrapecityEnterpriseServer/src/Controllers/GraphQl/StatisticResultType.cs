/*
 * Exposes one key and count pair to GraphQL as an object type, with a "count" integer field and a
 * "key" string field, each read straight from its Statistic source.
 */
using GraphQL.Types;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    class StatisticResultType : ObjectGraphType<Statistic>
    {
        public StatisticResultType()
        {
            Field<IntGraphType>(
                "count",
                "The total count of the items.",
                resolve: ctx =>
                {
                    return ctx.Source.Count;
                });

            Field<StringGraphType>(
                "key",
                "Item key",
                resolve: ctx =>
                {
                    return ctx.Source.Key;
                });

        }
    }

    /// <summary>
    /// Plain carrier for one tallied key, built by the statistics resolvers and read by
    /// StatisticResultType.
    /// </summary>
    class Statistic
    {
        public string Key { get; set; }
        public int Count { get; set; }
    }
}
