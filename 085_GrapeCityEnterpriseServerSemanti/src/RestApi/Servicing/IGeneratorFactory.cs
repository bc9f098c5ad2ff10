using GrapeCity.DataModel.SemanticModeling.Definition;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;
using GrapeCity.Enterprise.Server.Semantic.Core.Servicing;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing
{
    /// <summary>
    /// Defines methods to create different generators.
    /// </summary>
    [MigrationInfo(
        releaseVersion: "ARS 12.2 release",
        solutionName: "ars9.sln",
        projectName: "RestApi",
        fileName: "IGeneratorFactory.cs")]
    internal interface IGeneratorFactory
    {
        /// <summary>
        /// Creates the view generator for the specified data source.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="timeout">The query time-out.</param>
        /// <returns>The instance of <see cref="IDataSourceViewGenerator"/>.</returns>
        IDataSourceViewGenerator CreateDataSourceViewGenerator(DataSource dataSource, int? timeout);

        /// <summary>
        /// Creates the view generator for the specified data source.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="timeout">The query time-out.</param>
        /// <param name="units">The restricted set of relational entities.</param>
        /// <returns>The instance of <see cref="IDataSourceViewGenerator"/>.</returns>
        IDataSourceViewGenerator CreateDataSourceViewGenerator(DataSource dataSource, int? timeout
            , IEnumerable<IDataSourceViewUnitDescription> units);

        /// <summary>
        /// Creates the binding factory for specified <see cref="DataSourceView"/>.
        /// </summary>
        /// <param name="dsv">The <see cref="DataSourceView"/> instance.</param>
        /// <returns>The instance of <see cref="IBindingFactory"/>.</returns>
        IBindingFactory CreateBindingFactory(DataSourceView dsv);

        /// <summary>
        /// Creates the semantic model generator for the specified data source view.
        /// </summary>
        /// <param name="dataSourceView">The data source view.</param>
        /// <param name="scope">The area (scope) in which to generate a semantic logical model.</param>
        /// <returns>The instance of <see cref="ISemanticModelGenerator"/>.</returns>
        ISemanticModelGenerator CreateSemanticModelGenerator(DataSourceView dataSourceView, GeneratorScope scope);

        /// <summary>
        /// Creates the semantic model regenerator for the specified data source view.
        /// </summary>
        /// <param name="dataSourceView">The data source view.</param>
        /// <returns>The instance of <see cref="ISemanticModelGenerator"/>.</returns>
        ISemanticModelGenerator CreateSemanticModelRegenerator(DataSourceView dataSourceView);

        /// <summary>
        /// Creates the database connection factory.
        /// </summary>
        /// <returns>The instance of <see cref="IDbConnectionFactory"/>.</returns>
        IDbConnectionFactory CreateDbConnectionFactory();
    }
}
