/*
 * Asks the server for its build information by running the buildInfo command in a session opened
 * for this call, and wraps the reply in MongoDBVersion.
 */
using MongoDB.Bson;
using MongoDB.Driver;

namespace GrapeCity.Enterprise.Data.DataSource.MongoDB.Internal
{
    public static class MongoDatabaseExtensions
    {
        public static MongoDBVersion GetServerVersion(this IMongoDatabase database)
        {
            var command = new JsonCommand<BsonDocument>(new BsonDocument("buildInfo", 1).ToJson());
            using (var session = database.Client.StartSession())
            {
                return new MongoDBVersion(database.RunCommand(session, command));
            }
        }
    }
}
