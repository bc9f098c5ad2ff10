// Stand-in for NewLife.Caching.RedisClient and its pool (package NewLife.Redis, not served by NuGet):
// a client holding one subscription, handed on to StackExchange.Redis. SUBSCRIBE and UNSUBSCRIBE
// are turned into StackExchange.Redis subscriptions and ReadMoreAsync returns the pushed messages
// as NewLife does, { "message", channel, payload }; other commands go to the database.
using StackExchange.Redis;

namespace NewLife.Caching
{
    public class RedisPool
    {
        private readonly ConnectionMultiplexer _connection;
        private readonly int _db;

        internal RedisPool(ConnectionMultiplexer connection, int db)
        {
            _connection = connection;
            _db = db;
        }

        public RedisClient Get() => new RedisClient(_connection, _db);

        /// <summary>Ends whatever subscription the client still holds.</summary>
        public bool Put(RedisClient client)
        {
            client.Reset();
            return true;
        }
    }

    public class RedisClient
    {
        private readonly ConnectionMultiplexer _connection;
        private readonly int _db;
        private ChannelMessageQueue _queue;

        internal RedisClient(ConnectionMultiplexer connection, int db)
        {
            _connection = connection;
            _db = db;
        }

        /// <summary>Drops the subscription left from an earlier use.</summary>
        public void Reset()
        {
            _queue?.Unsubscribe();
            _queue = null;
        }

        public async Task<T> ExecuteAsync<T>(string cmd, params object[] args)
        {
            switch (cmd.ToUpperInvariant())
            {
                case "SUBSCRIBE":
                    Reset();
                    _queue = await _connection.GetSubscriber().SubscribeAsync(RedisChannel.Literal(Convert.ToString(args[0])));
                    return Reply<T>(new[] { "subscribe", Convert.ToString(args[0]), "1" });
                case "UNSUBSCRIBE":
                    if (_queue != null)
                        await _queue.UnsubscribeAsync();
                    _queue = null;
                    return Reply<T>(new[] { "unsubscribe", Convert.ToString(args[0]), "0" });
                default:
                    var result = await _connection.GetDatabase(_db).ExecuteAsync(cmd, args);
                    return typeof(T) == typeof(string[]) ? (T)(object)(string[])result : (T)(object)(string)result;
            }
        }

        /// <summary>Waits for the next message of the subscription.</summary>
        public async Task<T> ReadMoreAsync<T>(CancellationToken cancellationToken)
        {
            if (_queue == null)
                throw new InvalidOperationException("No SUBSCRIBE was sent on this client.");
            var message = await _queue.ReadAsync(cancellationToken);
            return Reply<T>(new[] { "message", (string)message.Channel, (string)message.Message });
        }

        private static T Reply<T>(string[] reply)
        {
            return typeof(T) == typeof(string) ? (T)(object)string.Join(" ", reply) : (T)(object)reply;
        }
    }
}
