using System;
using System.Collections.Generic;
using System.IO;
using GrapeCity.Enterprise.Data.DataSource.Extension;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// Loads a data source file from the contents held in memory while that file is being
    /// uploaded or extracted (DataSourceFileHelper.FileContentDict), before it is stored.
    /// </summary>
    internal class FileContentSourceLoader : ILoadSource
    {
        private const string Description = "FileContentSourceLoader";
        private readonly IServiceProvider _serviceProvider;
        private readonly ILogger _logger;

        public FileContentSourceLoader(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            _logger = serviceProvider?.GetService<ILogger<FileContentSourceLoader>>();
        }

        /// <summary>
        /// Only handles requests with no key whose file id has contents in memory.
        /// </summary>
        public bool CouldLoad(string connectionString, string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                return false;
            }
            var fileId = DataSourceFileHelper.GetDataSourceFileIdFromConnectionString(connectionString);
            return DataSourceFileHelper.FileContentDict.TryGetValue(fileId, out _);
        }

        public string GetDescription(string connectionString)
        {
            return Description;
        }

        /// <summary>
        /// A copy of the held contents, so the held stream stays for later readers.
        /// </summary>
        public Stream Load(string connectionString)
        {
            var fileId = DataSourceFileHelper.GetDataSourceFileIdFromConnectionString(connectionString);
            if (!DataSourceFileHelper.FileContentDict.TryGetValue(fileId, out var content))
            {
                _logger?.LogDebug("No file content held for the data source.");
                return null;
            }

            var outputStream = new MemoryStream();
            lock (content)
            {
                var position = content.CanSeek ? content.Position : 0;
                if (content.CanSeek)
                {
                    content.Seek(0, SeekOrigin.Begin);
                }
                content.CopyTo(outputStream);
                if (content.CanSeek)
                {
                    content.Seek(position, SeekOrigin.Begin);
                }
            }
            outputStream.Seek(0, SeekOrigin.Begin);
            return outputStream;
        }

        public object Clone()
        {
            return new FileContentSourceLoader(_serviceProvider);
        }

        public Stream LoadWithParameters(string connectionString, IReadOnlyDictionary<string, string> parameters,
            TimeSpan? timeout = null)
        {
            return Load(connectionString);
        }
    }
}
