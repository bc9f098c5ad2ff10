/*
 * Flattens a relation between two tables into a mutable record holding table names, schemas, table
 * objects and column lists on both sides. CreateFromRelation copies these from a model Relation.
 * RelationsDataSource also fills the record directly for database foreign keys, using its own
 * column lookup.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataModel.RelationalProvider.Definition;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Data
{
	[MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "RelationsDataSource.cs")]
	public sealed class RelationInfo
	{
		public static RelationInfo CreateFromRelation(Relation relation)
		{
			var info = new RelationInfo();
			info.Name = relation.Name;
			info.Description = relation.Description;
			// Only LogicalRelation instances are flagged; any other Relation subtype is reported
			// as non-logical.
			info.IsLogicalRelation = relation is LogicalRelation;
			info.SourceTableName = relation.SourceTable.DbTableName;
			info.SourceTableSchema = relation.SourceTable.DbSchemaName;
			info.SourceTable = relation.SourceTable;
			info.TargetTableName = relation.DestinationTable.DbTableName;
			info.TargetTableSchema = relation.DestinationTable.DbSchemaName;
			info.TargetTable = relation.DestinationTable;
			// Column objects are copied into lists at creation. The name sequences are lazy Select
			// queries, so they re-read the relation's column collections each time they are
			// enumerated.
			info.SourceColumns = relation.SourceColumns.ToList();
			info.SourceColumnNames = relation.SourceColumns.Select(x => x.DbColumnName);
			info.TargetColumns = relation.DestinationColumns.ToList();
			info.TargetColumnNames = relation.DestinationColumns.Select(x => x.DbColumnName);
			return info;
		}

		public string Name { get; set; }
		public string SourceTableName { get; set; }
		public string SourceTableSchema { get; set; }
		public Table SourceTable { get; set; }
		public string TargetTableName { get; set; }
		public string TargetTableSchema { get; set; }
		public Table TargetTable { get; set; }
		public string Description { get; set; }
		public bool IsLogicalRelation { get; set; }
		public IEnumerable<Column> SourceColumns { get; set; }
		public IEnumerable<string> SourceColumnNames { get; set; }
		public IEnumerable<Column> TargetColumns { get; set; }
		public IEnumerable<string> TargetColumnNames { get; set; }
	}
} 
