using System.Threading.Tasks;
using GraphQL;
using GraphQL.SystemTextJson;
using GraphQL.Types;
using Grapecity.Enterprise.Server.Dataset;
using Xunit;

namespace DatasetPlugins.Tests
{
    public class DatasetInfoGraphTypeTests
    {
        [Fact]
        public async Task The_datasets_query_answers_whether_a_dataset_is_indexed_as_a_boolean()
        {
            // The dataset summary the datasets query lists, under a query of its own.
            var query = new ObjectGraphType { Name = "Query" };
            query.Field<DatasetInfoGraphType>("dataset").Resolve(_ => new DatasetInfo { Id = "d1", Name = "Orders", Indexed = true });

            var result = await new DocumentExecuter().ExecuteAsync(new ExecutionOptions { Schema = new Schema { Query = query }, Query = "{ dataset { id indexed } }" });

            Assert.Equal("{\"data\":{\"dataset\":{\"id\":\"d1\",\"indexed\":true}}}", new GraphQLSerializer().Serialize(result));
        }
    }
}
