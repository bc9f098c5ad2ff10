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
            // The file is looked for in the current working directory, then beside the program.
            // Without it the result is an empty string.
            var configPath = File.Exists (_configFileName) ? Path.GetFullPath (_configFileName) : Path.Combine (AppContext.BaseDirectory, _configFileName);
            if (File.Exists (configPath))
            {
                var config = new ConfigurationBuilder ()
                         .AddJsonFile (configPath)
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
