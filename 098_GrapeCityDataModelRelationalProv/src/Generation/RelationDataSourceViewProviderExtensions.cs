/*
 * Turns a data source view into a provider, and then into a generator for one data source named in
 * the view. The generator method checks its arguments and looks up the data source by name. It
 * asks the provider made from the view for a generator keyed by that source's Provider value, then
 * sets the generator's command timeout. Only relational views are accepted; any other view type
 * raises NotSupportedException.
 */
using System;
using System.Linq;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;

namespace GrapeCity.DataModel.RelationalProvider.Generation
{
    internal static class RelationDataSourceViewProviderExtensions
    {
        public static IDataSourceViewProvider CreateDataSourceViewProvider(this DataSourceView dsv)
        {
            if (dsv == null)
            {
                throw new ArgumentNullException(nameof(dsv));
            }

            if (dsv is RelationalDataSourceView)
            {
                return new RelationalDataSourceViewProvider();
            }

            throw new NotSupportedException("The specified data source is not supported.");
        }

        public static IDataSourceViewGenerator CreateDataSourceViewGenerator(this DataSourceView dsv, string dataSourceName)
        {
            // A null timeout is passed on and assigned, so generators from this overload end up
            // with a null CommandTimeout.
            return CreateDataSourceViewGenerator(dsv, dataSourceName, null);
        }

        public static IDataSourceViewGenerator CreateDataSourceViewGenerator(
            this DataSourceView dsv,
            string dataSourceName,
            int? commandTimeout)
        {
            if (dsv == null)
            {
                throw new ArgumentNullException(nameof(dsv));
            }

            if (string.IsNullOrEmpty(dataSourceName))
            {
                throw new ArgumentException("The data source name should be specified.", nameof(dataSourceName));
            }

            // The == comparison is ordinal and case-sensitive, and if names repeat the first
            // matching source wins.
            var ds = dsv.DataSources.FirstOrDefault(x => x.Name == dataSourceName);
            if (ds == null)
            {
                throw new System.InvalidOperationException("The data source is not presented for the given name.");
            }

            var dataSourceGenerator = dsv.CreateDataSourceViewProvider().CreateDataSourceViewGenerator(ds.Provider);
            // The value is assigned even when null, which overwrites whatever timeout the new
            // generator started with.
            dataSourceGenerator.CommandTimeout = commandTimeout;
            return dataSourceGenerator;
        }
    }
}
