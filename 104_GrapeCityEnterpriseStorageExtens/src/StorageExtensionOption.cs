/*
 * Gathers configuration callbacks keyed by runtime-config type, so the actions for a type can
 * later be replayed against a matching config object, in the order they were added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Storage.Extension
{
    public sealed class StorageExtensionOption
    {
        public IReadOnlyDictionary<Type, IReadOnlyList<Action<object>>> ExtensionConfigurations
        {
            get
            {
                // Builds a new dictionary on every read, and the lists inside are read-only
                // wrappers over the live lists.
                return _configs.ToDictionary(kv => kv.Key, kv => kv.Value.AsReadOnly() as IReadOnlyList<Action<object>>);
            }
        }

        private Dictionary<Type, List<Action<object>>> _configs
            = new Dictionary<Type, List<Action<object>>>();

        /// <summary>
        /// Use this method to configure the runtime configuration of some storage-extension.
        /// </summary>
        public StorageExtensionOption ConfigureExtension<TRuntimeConfig>(Action<TRuntimeConfig> config) where TRuntimeConfig : class
        {
            if (!_configs.TryGetValue(typeof(TRuntimeConfig), out var configActions))
            {
                configActions = new List<Action<object>>();
                _configs.Add(typeof(TRuntimeConfig), configActions);
            }

            // The wrapper casts with as, so an object of another type reaches config as null
            // instead of throwing.
            configActions.Add(o => config(o as TRuntimeConfig));
            return this;
        }
    }
}
