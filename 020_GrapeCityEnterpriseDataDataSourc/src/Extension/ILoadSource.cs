/*
 * Declares the contract for source loaders: checking whether a connection string can be loaded,
 * opening it as a stream with optional parameters and timeout, and describing it.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace GrapeCity.Enterprise.Data.DataSource.Extension
{
    public interface ILoadSource : ICloneable
    {
        bool CouldLoad(string connectionString, string key);

        Stream Load(string connectionString);

        Stream LoadWithParameters(string connectionString, IReadOnlyDictionary<string, string> parameters, TimeSpan? timeout = null);

        string GetDescription(string connectionString);
    }
}
