using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.RelationalProvider;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;
using System.Collections.Generic;
using Table = GrapeCity.DataModel.RelationalProvider.Definition.Table;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Data
{
    /// <summary>
    /// Defines methods for working with entity relations.
    /// </summary>
    [MigrationInfo(
        releaseVersion: "ARS 12.2 release",
        solutionName: "ars9.sln",
        projectName: "RestApi",
        fileName: "RelationsDataSource.cs")]
    public interface IRelationsDataSource
    {
        /// <summary>
        /// Inserts relation to logical relations collection.
        /// </summary>
        /// <param name="model">The semantic model.</param>
        /// <param name="sourceEntity">The source entity.</param>
        /// <param name="sourceColumns">The source entity column names.</param>
        /// <param name="targetEntity">The target entity.</param>
        /// <param name="targetColumns">The target entity column names.</param>
        /// <param name="description">The relation description.</param>
        /// <returns>The inserted relation name.</returns>
        string InsertLogicalRelation(SemanticModel model
            , Entity sourceEntity, IEnumerable<string> sourceColumns
            , Entity targetEntity, IEnumerable<string> targetColumns
            , string description);

        /// <summary>
        /// Returns relations for specified table in <paramref name="dsv"/>.
        /// </summary>
        /// <param name="dsv">The <see cref="DataSourceView" />.</param>
        /// <param name="table">The <see cref="Table" /> instance.</param>
        IEnumerable<RelationInfo> SelectRelations(DataSourceView dsv, Table table);

        /// <summary>
        /// Inserts relation to logical relations collection.
        /// </summary>
        /// <param name="model">The semantic model.</param>
        /// <param name="table">The relational table.</param>
        /// <param name="binding">The column name from relational entity which is binded to referenced entity.</param>
        /// <param name="description">The description.</param>
        void InsertRelation(SemanticModel model, Table table, string binding, string description);
    }
}
