/*
 * Records callbacks for each session factory event in a dictionary of lists, creating a list on
 * the first subscription to an event. GetConfig returns the live config object, and validation
 * checks nothing.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace GrapeCity.Enterprise.Storage.Configuration
{
    internal class StorageSessionFactoryEventConfig
    {
        /// <summary>
        /// An event with no subscriber has no key at all; callbacks stay in subscription order, and
        /// the same action subscribed twice appears twice.
        /// </summary>
        public Dictionary<StorageSessionFactoryEvent, List<Action<IStorageSessionFactory>>> Events = new Dictionary<StorageSessionFactoryEvent, List<Action<IStorageSessionFactory>>>();
    }
    internal class StorageSessionFactoryEventConfigurator : IStorageSessionFactoryEventConfigurator, IStorageConfigProvider<StorageSessionFactoryEventConfig>
    {
        private readonly StorageSessionFactoryEventConfig _config = new StorageSessionFactoryEventConfig();

        public StorageSessionFactoryEventConfig GetConfig()
        {
            return this._config;
        }
        public IStorageSessionFactoryEventConfigurator Subscribe(StorageSessionFactoryEvent @event, Action<IStorageSessionFactory> action)
        {
            if (!this._config.Events.TryGetValue(@event, out var list))
            {
                list = new List<Action<IStorageSessionFactory>>();
                this._config.Events[@event] = list;
            }
            list.Add(action);
            return this;
        }

        public void ValidateConfig()
        {
            
        }
    }
}
