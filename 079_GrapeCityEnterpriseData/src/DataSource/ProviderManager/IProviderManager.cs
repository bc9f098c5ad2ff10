/*
 * Declares the provider manager contract: lookups of provider info by name or by name plus
 * connection string, the loaded provider list and their editor configs, connection creation that
 * returns the connection together with its provider info, a data extractor, filling context from a
 * connection string, and the logger factory.
 */
using System.Collections.Generic;
using System.Data.Common;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Data.DataSource.ProviderManager
{
    public interface IProviderManager
    {
        ProvidersConfig Config { get; }

        DataExtractionConfig ExtractionConfig { get; }

        ProviderInfoBase GetProviderInfo(string providerName);

        ProviderInfoBase GetExecutingProviderInfo(string providerName, string connectionString);

        ProviderInfoBase[] GetLoadedProviders(bool incldueExtractionDataAccessProvider);

        IReadOnlyDictionary<string, string> GetLoadedProviderEditorConfig();

        (DbConnection DbConnection, ProviderInfoBase ProviderInfo) CreateConnection(string providerName, string connectionString);

        IDataExtractor GetDataExtractor();

        string FillContextWithConnectionString(string connectionString);

        ILoggerFactory LoggerFactory { get; }
    }
}
