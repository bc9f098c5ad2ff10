/*
 * Holds the inputs that one validation run reads: the dataset document, the data source list, the
 * provider manager, an optional specific field and a field reference map.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    public class DatasetModelValidatorContext
    {
        public DataSetDocument DatasetDoc { get; set; }
        public List<DataSourceInfo> DatasourceInfoList { get; set; }

        public IProviderManager ProviderManager { get; set; }

        public DataSetField SpecificField { get; set; }

        /// <summary>
        /// Get-only and created empty, with case-insensitive keys; its shape matches the map that
        /// CircleReferenceChecker takes.
        /// </summary>
        public Dictionary<string, List<string>> FieldReferenceMap { get; } = new Dictionary<string, List<string>>(System.StringComparer.InvariantCultureIgnoreCase);
    }
}
