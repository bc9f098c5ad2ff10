/*
 * Holds the provider, database version and connection string of a data source, and defines an
 * immutable struct that pairs a binding string with a custom SQL flag.
 */
namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices;

using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

  internal class EmbeddedDataSource : IEmbeddedDataSource
  {
    public string Provider { get; set; }
    public string DatabaseVersion { get; set; }
        public string ConnectionString { get; set; }
  }

    public struct BindingStruct
    {
        public string Binding { get; }
        public bool IsCustomSQL { get; }
        public BindingStruct(string binding, bool isCustomSQL = false)
        {
            Binding = binding;
            IsCustomSQL = isCustomSQL;
        }
    }
