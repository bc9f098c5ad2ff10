/*
 * Lists and creates relations between tables of a relational data source view. SelectRelations
 * merges the logical relations stored in the view with foreign keys read from the database schema,
 * sorted by name. Both insert paths build a relation description and get a view generator from the
 * injected factory. They then regenerate the view while connection-string tokens are processed for
 * the current user, and replace the model's data source view with the result. InsertRelation finds
 * its relation through SelectRelations, so it can only add relations that this lookup returns.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Data.Definition;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.RelationalProvider.Generation;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;
using Table = GrapeCity.DataModel.RelationalProvider.Definition.Table;
using DataSourceViewTools = GrapeCity.DataModel.RelationalProvider.Generation.DataSourceViewTools;
using Column = GrapeCity.DataModel.RelationalProvider.Definition.Column;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Data
{
	[MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "RelationsDataSource.cs")]
	internal class RelationsDataSource : IRelationsDataSource
	{
		private readonly IGeneratorFactory _generatorFactory;
		private readonly IUserContextProvider _userContextProvider;

		/// <summary>
		/// Passed as the builder name in every logical relation description this class creates.
		/// </summary>
		public const string BuilderName = "Sidewinder";

		public RelationsDataSource(IGeneratorFactory generatorFactory, IUserContextProvider userContextProvider)
		{
			if(generatorFactory == null)
				throw new ArgumentNullException(nameof(generatorFactory));
			if(userContextProvider == null)
				throw new ArgumentNullException(nameof(userContextProvider));
			_generatorFactory = generatorFactory;
			_userContextProvider = userContextProvider;
		}

		public IEnumerable<RelationInfo> SelectRelations(DataSourceView dsv, Table table)
		{
			if(dsv == null)
				throw new ArgumentNullException(nameof(dsv));
			if(table == null)
				throw new ArgumentNullException(nameof(table));

			// The view is cast to a relational view. Only logical relations are kept from its
			// stored list, because physical relations are supplied from the live schema by
			// GetDbRelations.
			var relationalRels = ((RelationalDataSourceView)dsv).Relations.Find(table).Where(x => x is LogicalRelation);
			// No schema filter is passed. GetDbRelations matches keys to the table by unqualified
			// name only, so a table with the same name in another schema also matches.
			var dbRels = GetDbRelations(dsv, table.DbTableName, null);

			// The result is deferred, so the schema query runs again each time the sequence is
			// enumerated.
			return relationalRels.Select(RelationInfo.CreateFromRelation).Concat(dbRels).OrderBy(x => x.Name);
		}

		public string InsertLogicalRelation(SemanticModel model, Entity sourceEntity, IEnumerable<string> sourceColumns, Entity targetEntity, IEnumerable<string> targetColumns, string description)
		{
			// Materialized once so that the name joins and the later column lookups enumerate the
			// same values.
			sourceColumns = sourceColumns.ToArray();
			targetColumns = targetColumns.ToArray();
			// For example, entity Order with column CustomerId and entity Customer with column Id
			// give the name Order_CustomerId_Customer_Id.
			var name = sourceEntity.Name + "_" + string.Join("_", sourceColumns) + "_" + targetEntity.Name + "_" + string.Join("_", targetColumns);
			// The overload receives the entities' binding names, which it uses to find tables, not
			// the entity names that went into the relation name.
			InsertLogicalRelation(model, sourceEntity.Binding.Name, sourceColumns, targetEntity.Binding.Name, targetColumns, name, description);
			return name;
		}

		public void InsertLogicalRelation(SemanticModel model, string baseTableName, IEnumerable<string> baseColumnNames, string relatedTableName, IEnumerable<string> relatedColumnNames, string name, string description)
		{
			if(model == null)
			{
				throw new ArgumentNullException("model");
			}
			if(string.IsNullOrEmpty(baseTableName))
			{
				throw new ArgumentException("The source table name should not be null or empty.", "baseTableName");
			}
			if(string.IsNullOrEmpty(relatedTableName))
			{
				throw new ArgumentException("The target table name should not be null or empty.", "relatedTableName");
			}

			var dsv = (RelationalDataSourceView)model.DataSourceView;
			// Only the first data source of the view is used.
			var ds = dsv.DataSources[0];
			var btable = dsv.Tables.Find(baseTableName);
			var rtable = dsv.Tables.Find(relatedTableName);
			// Each name must exist on its table, or GetColumn throws ArgumentException naming the
			// column and table. ToList forces these checks before any generation starts.
			var baseColumns = baseColumnNames.Select(x => GetColumn(btable, x)).ToList();
			var relatedColumns = relatedColumnNames.Select(x => GetColumn(rtable, x)).ToList();
			var descs = new[] { new DataSourceViewTools.LogicalRelationDescription(ds.Name, BuilderName, baseColumns, relatedColumns, name, description) };
			var generator = _generatorFactory.CreateDataSourceViewGenerator(ds, model.GetCommandTimeout(), descs);

			// Tokens are resolved only for the scope of generation. The generated view is stored
			// on both the state and the model before the state is disposed.
			using(var state = ConnectionStringFacility.ProcessConnectionStringTokens(dsv, _userContextProvider))
			{
				model.DataSourceView = state.DataSourceView = generator.GenerateUnits(dsv, descs);
			}
		}

		static Column GetColumn(Table table, string columnName)
		{
			var column = table.Columns.Find(columnName);
			if(column == null)
				throw new ArgumentException(string.Format("Column '{0}' does not exist on table '{1}'", columnName, table.DbTableName));
			return column;
		}

		public void InsertRelation(SemanticModel model, Table table, string binding, string description)
		{
			var dsv = (RelationalDataSourceView)model.DataSourceView;
			var ds = dsv.DataSources.First();
			// The binding must equal the name of a relation returned by SelectRelations, which
			// includes database foreign keys; otherwise ArgumentException is thrown.
			var relation = SelectRelations(dsv, table).FirstOrDefault(x => x.Name == binding);
			if(relation == null)
				throw new ArgumentException(string.Format("Relation '{0}' does not exist on table '{1}'", binding, table.DbTableName));
			// The found relation's columns are copied into the description, and the binding
			// becomes the relation name.
			var descs = new[] { new DataSourceViewTools.RelationDescription(ds.Name, relation.SourceColumns.ToList(), relation.TargetColumns.ToList(), binding, description) };
			var generator = _generatorFactory.CreateDataSourceViewGenerator(ds, model.GetCommandTimeout(), descs);

			using(var state = ConnectionStringFacility.ProcessConnectionStringTokens(dsv, _userContextProvider))
			{
				model.DataSourceView = state.DataSourceView = generator.GenerateUnits(dsv, descs);
			}
		}

		IEnumerable<RelationInfo> GetDbRelations(DataSourceView dataSourceView, string tableName, SchemaFilter filter)
		{
			// Reads foreign keys from the live database schema in the user's context; OfType drops
			// entries that are not ForeignKey.
			var foreignKeys = dataSourceView.GetSchema(SchemaType.ForeignKeys, filter, _userContextProvider).OfType<ForeignKey>();
			var relationalDataSourceView = (RelationalDataSourceView)dataSourceView;

			foreach(var foreignKey in foreignKeys)
			{
				// The first column pair of each key supplies the table names and schemas. The
				// remaining pairs contribute only column names.
				var fkRelation = foreignKey.Relations.First();
				var foreignKeySourceTableName = fkRelation.Source.TableName;
				var foreignKeySourceTableSchema = fkRelation.Source.TableSchema;
				var foreignKeyTargetTableName = fkRelation.Target.TableName;
				var foreignKeyTargetTableSchema = fkRelation.Target.TableSchema;

				// A key is kept when the table is on either side, so both outgoing and incoming
				// keys are listed.
				if((foreignKeySourceTableName == tableName) || (foreignKeyTargetTableName == tableName))
				{
					var sourceColumnNames = new List<string>();
					var targetColumnNames = new List<string>();
					foreach(var relation in foreignKey.Relations)
					{
						sourceColumnNames.Add(relation.Source.ColumnName);
						targetColumnNames.Add(relation.Target.ColumnName);
					}
					// Tables are looked up in the view by name and schema, and either may be null
					// if the table is not part of the view.
					var foreignKeySource = relationalDataSourceView.Tables.Find(foreignKeySourceTableName, foreignKeySourceTableSchema);
					var foreignKeyTarget = relationalDataSourceView.Tables.Find(foreignKeyTargetTableName, foreignKeyTargetTableSchema);

					// Resolves names to view columns. It takes plain columns whose name is listed,
					// plus all columns of unique or foreign-key constraints whose constraint name
					// is listed. A null table yields an empty list.
					Func<Table, IEnumerable<string>, IEnumerable<Column>> getColumns = (table, columnNames) =>
					{
						var result = new List<Column>();
						if(table != null)
						{
							result.AddRange(
								table.Columns.Where(x => columnNames.Contains(x.DbColumnName)));

							result.AddRange(table.UniqueConstraints
								.Where(x => columnNames.Contains(x.DbConstraintName))
								.SelectMany(x => x.Columns));

							result.AddRange(table.ForeignKeyConstraints
								.Where(x => columnNames.Contains(x.DbConstraintName))
								.SelectMany(x => x.Columns));
						}

						return result;
					};

					// Each yielded entry is a non-logical relation named after the foreign key,
					// with an empty description.
					yield return new RelationInfo
					{
						Name = foreignKey.Name,
						Description = string.Empty,
						SourceTableName = foreignKeySourceTableName,
						SourceTableSchema = foreignKeySourceTableSchema,
						SourceTable = foreignKeySource,
						TargetTableName = foreignKeyTargetTableName,
						TargetTableSchema = foreignKeyTargetTableSchema,
						TargetTable = foreignKeyTarget,
						IsLogicalRelation = false,
						SourceColumns = getColumns(foreignKeySource, sourceColumnNames),
						SourceColumnNames = sourceColumnNames,
						TargetColumns = getColumns(foreignKeyTarget, targetColumnNames),
						TargetColumnNames = targetColumnNames,
					};
				}
			}
		}
	}
} 
