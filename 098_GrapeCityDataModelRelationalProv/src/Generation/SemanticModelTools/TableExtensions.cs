using System;
using System.Collections.Generic;
using GrapeCity.DataModel.RelationalProvider.Definition;
using System.Linq;
using System.Linq.Expressions;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools {
	/// <summary>
	/// <see cref="Table"/> class extensions.
	/// </summary>
	internal static class TableExtensions {

		/// <summary>
		/// Gets excluded colums of specified <see cref="Table"/>.
		/// </summary>
		/// <param name="table"> Table which excluded columns are to be returned.</param>
		/// <returns> Table excluded columns.</returns>
		public static ICollection<Column> GetExcludedColumns(this Table table) {
			if (table == null) {
				throw new ArgumentNullException(nameof(table));
			}

			return table.Columns.Where(
				(column) => {
					// Auto-increment and byte[] columns get no attribute at all;
					// AttributeGenerator skips them before creating one.
					return column.AutoIncrement || column.Type == typeof(byte[]);
				})
				.ToList();
		}

		/// <summary>
		/// Gets <see cref="Table"/> columns which has single unique constraint.
		/// </summary>
		/// <param name="table"> Table which columns are to be returned.</param>
		/// <returns> Table unique columns.</returns>
		public static ICollection<Column> GetUniqueColumns(Table table) {
			if (table == null) {
				throw new ArgumentNullException(nameof(table));
			}

			return table.UniqueConstraints.Where(
				(uniqueConstraint) => {
					// Only single-column, non-primary-key constraints count, so a composite unique
					// constraint marks none of its columns as unique.
					return !uniqueConstraint.IsPrimaryKey && uniqueConstraint.Columns.Count == 1;
				})
				.Select(
				(uniqueConstraint) => {
					return uniqueConstraint.Columns[0];
				})
				.ToList();
		}

		/// <summary>
		/// Gets works roles columns of specified <see cref="Table"/>.
		/// </summary>
		/// <param name="table"> Table which role columns are to be returned.</param>
		/// <returns> Table role columns.</returns>
		public static ICollection<Column> GetRoleColumns(Table table, IEnumerable<Relation> relations) {
			if (table == null) {
				throw new ArgumentNullException(nameof(table));
			}
			if (relations == null) {
				throw new ArgumentNullException(nameof(relations));
			}

			// Role columns are the source columns of relations leaving this table; Distinct keeps
			// a column shared by several relations from appearing twice.
			return relations.Where(
				(relation) => {
					return table == relation.SourceTable;
				})
				.SelectMany(
				(relation) => {
					return relation.SourceColumns;
				},
				(relation, column) => {
					return column;
				})
				.Distinct()
				.ToList();
		}
	}
}
