using System;
using System.Collections.Concurrent;
using System.Data.Common;
using System.IO;
using Grapecity.Enterprise.Server.Dataset.Services;
using Microsoft.Extensions.Configuration;

namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// Files behind file-based data sources: the file id a connection string names, and the
    /// contents kept in memory while a data source's file is extracted.
    /// </summary>
    internal static class DataSourceFileHelper
    {
        public static DataSourceFileContents FileContentDict { get; private set; } = new DataSourceFileContents();

        public static void InitFileContentDict(IConfiguration configuration)
        {
            FileContentDict = new DataSourceFileContents();
        }

        /// <summary>
        /// The text after "DataSourceFileId/" in the Uri entry (in lower case, as the whole string
        /// is read lower-cased), or null.
        /// </summary>
        public static string GetDataSourceFileIdFromConnectionString(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return null;
            }
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString.ToLower() };
            if (builder.TryGetValue(DataSourceConstants.DataSourceUri, out var dsource) && dsource is string s
                && s.StartsWith(DataSourceConstants.FilePattern, StringComparison.OrdinalIgnoreCase))
            {
                return s.Substring(DataSourceConstants.FilePattern.Length);
            }
            return null;
        }
    }

    /// <summary>
    /// Data source file contents by file id; a stream taken out is disposed.
    /// </summary>
    internal sealed class DataSourceFileContents
    {
        private readonly ConcurrentDictionary<string, Stream> _contents = new ConcurrentDictionary<string, Stream>();

        public bool TryAdd(string fileId, Stream content) => _contents.TryAdd(fileId, content);

        public bool TryGetValue(string fileId, out Stream content)
        {
            content = null;
            return fileId != null && _contents.TryGetValue(fileId, out content);
        }

        public void AddOrUpdate(string fileId, Stream content)
        {
            _contents.AddOrUpdate(fileId, content, (_, old) =>
            {
                if (!ReferenceEquals(old, content))
                {
                    old.Dispose();
                }
                return content;
            });
        }

        public bool TryRemove(string fileId)
        {
            if (fileId != null && _contents.TryRemove(fileId, out var content))
            {
                content.Dispose();
                return true;
            }
            return false;
        }
    }
}
