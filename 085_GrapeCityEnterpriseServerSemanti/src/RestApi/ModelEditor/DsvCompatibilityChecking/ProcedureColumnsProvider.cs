/*
 * Reads the result-set columns of a stored procedure by running it through the view's first data
 * source with named parameter values and reading the schema from the resulting reader.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataModel.RelationalProvider.Generation.DataSourceViewTools;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using System;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.ModelEditor.DsvCompatibilityChecking
{
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ProcedureColumnsProvider.cs")]
    internal sealed class ProcedureColumnsProvider : IProcedureColumnsProvider
    {
        private readonly DataSourceView _dataSourceView;

        public ProcedureColumnsProvider(DataSourceView dataSourceView)
        {
            if (dataSourceView == null)
                throw new System.ArgumentNullException(nameof(dataSourceView));

            _dataSourceView = dataSourceView;
        }

        public IEnumerable<Column> GetColumns(string schema, string name, IDictionary<string, object> parameters, int? commandTimeout)
        {
            // Only the first data source's name is used, whatever the view holds.
            string dataSource = _dataSourceView.DataSources[0].Name;

            // Each dictionary entry becomes one parameter, with the key as its name and the
            // entry's value as its value; an empty dictionary runs the procedure with no
            // parameters.
            var description = new ProcedureDescription(dataSource, name, schema,
                parameters.Select(p => new ProcedureParameterDescription(p.Key, p.Value)));

            // The reader is disposed when the method returns.
            using (var reader = description.GetData(_dataSourceView, GetDataBehavior.None, commandTimeout))
            {
                return reader.GetSchema().OfType<Column>();
            }
        }
    }
}
