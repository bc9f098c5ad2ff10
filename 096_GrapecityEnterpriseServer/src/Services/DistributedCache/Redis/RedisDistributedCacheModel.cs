/*
 * Holds one cache entry's key, payload and expiration settings, and turns the payload into a
 * StackExchange.Redis value. The payload is either a byte array or a stream, and each checked
 * constructor sets only one of them. GetData picks which payload to convert from its flag and
 * returns a null Redis value when that payload is unset.
 */
using StackExchange.Redis;
using System;
using System.IO;
using System.Text.Json.Serialization;

namespace Grapecity.Enterprise.Server.Services.DistributedCache.Redis
{
    public class RedisDistributedCacheModel
    {
        public string Key { get; set; }
        public byte[] Data { get; set; }
        public Stream StreamData { get; set; }
        public int? SlidingExpirationInSeconds { get; set; }
        public DateTimeOffset? AbsoluteExpiration { get; set; }

        /// <summary>
        /// Skips the key and payload checks, so an instance created this way starts with a null key
        /// and both payloads unset.
        /// </summary>
        public RedisDistributedCacheModel()
        {
        }

        public RedisDistributedCacheModel(string key, byte[] data, int? slidingExpiration, DateTimeOffset? absoluteExpiration)
        {
            // An empty key or a null payload is rejected, which guarantees that the byte payload
            // is set.
            if (string.IsNullOrEmpty(key) || data == null)
            {
                throw new Exception("The key and the data of the cache model can not be empty.");
            }

            Key = key;
            Data = data;
            SlidingExpirationInSeconds = slidingExpiration;
            AbsoluteExpiration = absoluteExpiration;
        }

        public RedisDistributedCacheModel(string key, Stream data, int? slidingExpiration, DateTimeOffset? absoluteExpiration)
        {
            if (string.IsNullOrEmpty(key) || data == null)
            {
                throw new Exception("The key and the data of the cache model can not be empty.");
            }

            Key = key;
            StreamData = data;
            SlidingExpirationInSeconds = slidingExpiration;
            AbsoluteExpiration = absoluteExpiration;
        }

        /// <summary>
        /// The flag must match the constructor that was used: a byte-array model asked for stream
        /// data returns RedisValue.Null, and the reverse does too.
        /// </summary>
        public RedisValue GetData(bool streamData = false)
        {
            if (streamData)
            {
                if (StreamData == null)
                {
                    return RedisValue.Null;
                }

                // 读取流至目标流
                MemoryStream memoryStream = new MemoryStream();
                // Copies the stream in chunks of up to 65535 bytes until Read returns 0. It reads
                // from the stream's current position, and the source is left at its end without
                // being rewound.
                byte[] buffer = new byte[65535];
                while (true)
                {
                    int read = StreamData.Read(buffer, 0, buffer.Length);
                    if (read <= 0)
                    {
                        break;
                    }
                    memoryStream.Write(buffer, 0, read);
                }
                memoryStream.Seek(0, SeekOrigin.Begin); // 因为写时流读取到最后了，需要复位读写位置
                return RedisValue.CreateFrom(memoryStream);
            }
            else
            {
                if (Data == null)
                {
                    return RedisValue.Null;
                }

                // The byte array converts implicitly to a RedisValue.
                return Data;
            }
        }
    }
}
