/*
 * Input shapes for creating and updating a data source. The update shape repeats every field of
 * the add shape and adds an Id for the existing data source, and neither type checks its values.
 */
namespace Grapecity.Enterprise.Server.Dataset
{
    public class AddDataSourceViewModel
    {
        public string Name { get; set; }

        public string Provider { get; set; }

        public string ConnectionString { get; set; }

        public bool UseAdvancedConfig { get; set; }

        public bool ExtractInDatabase { get; set; }

        public string MappingConfig { get; set; }
    }

    public class UpdateDataSourceViewModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Provider { get; set; }

        public string ConnectionString { get; set; }

        public bool UseAdvancedConfig { get; set; }

        public bool ExtractInDatabase { get; set; }

        public string MappingConfig { get; set; }
    }
}
