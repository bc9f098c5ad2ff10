/*
 * Holds the Redis cache configuration in fluent form: connection settings, expiry, logger, and the
 * serializers and custom-key registrations for each entity type, which the cache and provider
 * read. Setters return the same instance so calls can be chained. Each For call stores a
 * serializer pair for an entity type and returns a register object that writes into the same
 * dictionary exposed through Registrations. Serializers are stored untyped, taking and returning
 * object, so the cache can choose them by entity type at run time.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using NewLife.Serialization;
using GrapeCity.Enterprise.Storage.Facade;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal class InRedisEnvelopeCacheOption : IInRedisEnvelopeCacheOption
    {
        public string Server { get; private set; }
        public string User { get; private set; }
        public string Password { get; private set; }
        public int DatabaseNumber { get; private set; }
        /// <summary>
        /// Kept in seconds and passed straight to Redis as the expiry.
        /// </summary>
        public int SlidingExpiryTimeoutInSeconds { get; private set; } = 180;  // Default to 3min.

        public ILogger Logger { get; private set; } = NullLogger.Instance;

        public Func<object, string> DefaultSerializer { get; private set; }

        public Func<string, Type, object> DefaultDeserializer { get; private set; }
        /// <summary>
        /// Item1 turns an envelope into a string and Item2 parses the string back.
        /// </summary>
        public IReadOnlyDictionary<Type, (Func<object, string>, Func<string, object>)> Serializers => _serializers;
        public IReadOnlyDictionary<Type, Dictionary<string, EnvelopeCharacterEquationBuilder[]>> Registrations => _registrations;

        private Dictionary<Type, (Func<object, string>, Func<string, object>)> _serializers = new Dictionary<Type, (Func<object, string>, Func<string, object>)>();

        /// <summary>
        /// Shared by reference with every EnvelopeCacheRegister, so registrations made after For
        /// returns are visible through Registrations.
        /// </summary>
        private readonly Dictionary<Type, Dictionary<string, EnvelopeCharacterEquationBuilder[]>> _registrations = new Dictionary<Type, Dictionary<string, EnvelopeCharacterEquationBuilder[]>>();

        public IInRedisEnvelopeCacheOption SetSlidingExpiryTimeout(int seconds)
        {
            // Values of 10 or less are ignored and the previous timeout is kept; for example, 10
            // keeps 180, while 11 takes effect.
            if (seconds > 10)
            {
                SlidingExpiryTimeoutInSeconds = seconds;
            }

            return this;
        }

        public IInRedisEnvelopeCacheOption UseDatabase(string server, string password, int databaseNumber)
        {
            // A null user makes the provider use the Redis constructor without a user name.
            return UseDatabase(server, null, password, databaseNumber);
        }

        public IInRedisEnvelopeCacheOption UseDatabase(string server, string user, string password, int databaseNumber)
        {
            Server = server;
            Password = password;
            DatabaseNumber = databaseNumber;
            User = user;

            return this;
        }

        public IInRedisEnvelopeCacheOption SetLogger(ILogger logger)
        {
            // A null logger keeps the current one, which starts as NullLogger.
            if (logger != null)
            {
                Logger = logger;
            }

            return this;
        }

        public IEnvelopeCacheRegister<TEntity> For<TEntity>()
        {
            // Calling For again for the same type replaces any earlier pair, including a custom
            // one, with the defaults.
            _serializers[typeof(TEntity)] = (DefaultSerializeFunc, DefaultDeserializeFunc<Envelope<TEntity>>);

            return new EnvelopeCacheRegister<TEntity>(_registrations);
        }

        public IEnvelopeCacheRegister<TEntity> For<TEntity>(Func<Envelope<TEntity>, string> serializer, Func<string, Envelope<TEntity>> deserializer)
        {
            // When either function is null nothing is stored, leaving any earlier pair; if there
            // is none, the cache's Serializers lookup for this type throws.
            if (serializer != null && deserializer != null)
            {
                // Wraps the typed functions in untyped ones; a source that is not an
                // Envelope<TEntity> reaches the serializer as null.
                _serializers[typeof(TEntity)] = (source => serializer.Invoke(source as Envelope<TEntity>), str => deserializer.Invoke(str));
            }

            return new EnvelopeCacheRegister<TEntity>(_registrations);
        }

        /// <summary>
        /// DefaultSerializeFunc and DefaultDeserializeFunc read these properties on each call, so
        /// setting them after For still affects types that use the defaults.
        /// </summary>
        public IInRedisEnvelopeCacheOption SetDefaultSerializer(Func<object, string> serializer, Func<string, Type, object> deserializer)
        {
            if (serializer != null && deserializer != null)
            {
                DefaultSerializer = serializer;
                DefaultDeserializer = deserializer;
            }

            return this;
        }

        private string DefaultSerializeFunc(object source)
        {
            if (source == null)
            {
                // A null envelope becomes an empty string, which the cache treats as a miss when
                // it is read back.
                return string.Empty;
            }

            if (DefaultSerializer != null)
            {
                return DefaultSerializer.Invoke(source);
            }

            return JsonHelper.ToJson(source);
        }

        private T DefaultDeserializeFunc<T>(string json) where T : class
        {
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }

            if (DefaultDeserializer != null)
            {
                // The custom deserializer is given the envelope type; a result of any other type
                // becomes null through the as cast.
                return DefaultDeserializer(json, typeof(T)) as T;
            }

            // Without a custom deserializer, the NewLife JsonHelper is used, matching
            // DefaultSerializeFunc.
            return JsonHelper.ToJsonEntity<T>(json);
        }
    }
}
