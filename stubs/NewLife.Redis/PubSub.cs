// Stand-in for NewLife.Caching.PubSub (package NewLife.Redis, not served by NuGet): publishing to one
// channel, handed on to StackExchange.Redis.
using StackExchange.Redis;

namespace NewLife.Caching
{
    public class PubSub
    {
        private readonly Redis _redis;

        public PubSub(Redis redis, string channel)
        {
            _redis = redis;
            Channel = channel;
        }

        public string Channel { get; }

        /// <summary>Returns how many subscribers received the message.</summary>
        public int Publish(string message)
        {
            return (int)_redis.Subscriber.Publish(RedisChannel.Literal(Channel), message);
        }
    }
}
