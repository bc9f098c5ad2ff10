/*
 * Loads a data source file from storage and returns its content as an in-memory stream. CouldLoad
 * accepts a request only when the connection string is non-empty, the key is empty and a file id
 * can be read from the connection string. Load reads that id, opens a fresh service scope, fetches
 * the file record and its attachment content, and returns a rewound copy. LoadWithParameters and
 * Clone both lead back to the same load path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GrapeCity.Enterprise.Data.DataSource.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Server.Dataset
{
    internal class DataSourceFileLoader : ILoadSource
    {
        private const string Description = "DataSourceFileLoader";
        private readonly IServiceProvider _serviceProvider;
        private readonly ILogger _logger;

        public DataSourceFileLoader(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            _logger = serviceProvider.GetService<ILogger<DataSourceFileLoader>>();
        }

        public bool CouldLoad(string connectionString, string key)
        {
            // A non-empty key makes this loader decline, so it handles only requests that have no
            // key.
            if (_serviceProvider == null || string.IsNullOrEmpty(connectionString) || !string.IsNullOrEmpty(key))
            {
                return false;
            }

            return !string.IsNullOrEmpty(DataSourceFileHelper.GetDataSourceFileIdFromConnectionString(connectionString));
        }

        public string GetDescription(string connectionString)
        {
            return Description;
        }

        public Stream Load(string connectionString)
        {
            _logger?.LogInformation("Read datasource...");
            // Returns null rather than throwing when there is no provider or no connection string.
            // Callers also get null when no file id can be read.
            if (_serviceProvider == null || string.IsNullOrEmpty(connectionString))
            {
                _logger?.LogDebug("Datasource error");
                return null;
            }

            Stream outputStream = null;
            var dataSourceFileid = DataSourceFileHelper.GetDataSourceFileIdFromConnectionString(connectionString);
            if (!string.IsNullOrEmpty(dataSourceFileid))
            {
                //NOTE 每次使用一个新的IStorageSession
                using (var scope = _serviceProvider.CreateScope())
                {
                    var storageSession = scope.ServiceProvider
                        .GetRequiredService<IStorageSession>();
                    var file = storageSession.Get<DataSourceFile>(dataSourceFileid);

                    using (var stream = storageSession.GetAttachmentContent(file))
                    {
                        // The attachment stream and the scoped session are disposed when their
                        // using blocks end, so the content is copied into a MemoryStream first.
                        // The copy is then rewound to position 0 so the caller reads from the
                        // start.
                        outputStream = new MemoryStream();
                        stream.CopyTo(outputStream);
                        outputStream.Seek(0, SeekOrigin.Begin);
                    }
                }
            }

            return outputStream;
        }

        public object Clone()
        {
            // The clone shares the same service provider and resolves its own logger from it. The
            // loader holds no other state.
            return new DataSourceFileLoader(_serviceProvider);
        }

        public Stream LoadWithParameters(string connectionString, IReadOnlyDictionary<string, string> parameters,
            TimeSpan? timeout = null)
        {
            // Parameters and timeout are ignored, so this returns exactly what Load returns.
            return Load(connectionString);
        }
    }
}
