using System.IO;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.Json;

namespace GrapeCity.DataModel.SemanticModeling.RelationalModel
{
    public class DataProvidersSettings
    {
        public string Directory { get; set; }
        const string _configFileName = @"semanticDataProviders.json";

        public static string GetLocationPath ()
        {
            // The path is relative, so the file is looked for in the current working directory.
            // Without it the result is an empty string.
            if (File.Exists (_configFileName))
            {
                var config = new ConfigurationBuilder ()
                         .AddJsonFile (_configFileName)
                         .Build ();

                var values = new DataProvidersSettings ();
                config.Bind ("SemanticDataProviders", values);

                // Null when the file exists but has no SemanticDataProviders:Directory entry.
                return values.Directory;
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
