using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataModel.RelationalProvider.Definition;
using System.Data;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.SemanticModeling.Serialization;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;
using System.IO;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.RelationalProvider.Querying;
using System.Globalization;
using GrapeCity.DataModel.RelationalProvider.Generation;
using ForeignKeyConstraint = GrapeCity.DataModel.RelationalProvider.Definition.ForeignKeyConstraint;
using UniqueConstraint = GrapeCity.DataModel.RelationalProvider.Definition.UniqueConstraint;
using IDataReader = GrapeCity.DataModel.SemanticModeling.Data.IDataReader;

namespace GrapeCity.DataModel.RelationalProvider
{
    /// <summary>
    /// Represents a facility which provides set of methods for operations with instances of the class <c>DataSourceView</c>.
    /// </summary>
    public static class DataSourceViewManager
    {
        /// <summary>
        /// One shared provider serves every call; since it is built without an injected generator,
        /// each call to CreateDataSourceViewGenerator returns a fresh generator, so tools added
        /// below never leak between calls.
        /// </summary>
        private static readonly IDataSourceViewProvider Factory = new RelationalDataSourceViewProvider();

        #region Generating or Regenerating IDataSourceView
        /// <summary>
        /// Generates relational data source view by DbConnection
        /// </summary>
        /// <param name="dataSource">An instance of the class <see cref="DataSource"/>, which represents a data source from which the view is created.</param>
        /// <param name="commandTimeout">Time to wait while retrieving the schema of the data source, in seconds.</param>
        /// <param name="postprocessing">Indicates whether tables and columns postprocessing needed or not.</param>
        /// <param name="tableNames">The names of the database tables, which should be described in the generated view.</param>
        /// <returns>An instance of the data source view.</returns>
        /// <exception cref="System.Data.Common.DbException">Raises when a database driver specific exception has been occurred.</exception>
        public static DataSourceView GenerateDataSourceView(DataSource dataSource, int? commandTimeout, bool postprocessing, params string[] tableNames)
        {
            // Relation discovery is always on in this overload; use the other overload to turn it
            // off.
            return GenerateDataSourceView(dataSource, commandTimeout, postprocessing, true, tableNames);
        }

        /// <summary>
        /// Generates relational data source view by DbConnection
        /// </summary>
        /// <param name="dataSource">An instance of the class <see cref="DataSource"/>, which represents a data source from which the view is created.</param>
        /// <param name="commandTimeout">Time to wait while retrieving the schema of the data source, in seconds.</param>
        /// <param name="postprocessing">Indicates whether tables and columns postprocessing needed or not.</param>
        /// <param name="findRelations">Indicates whether need to find relations.</param>
        /// <param name="tableNames">The names of the database tables, which should be described in the generated view.</param>
        /// <returns>An instance of the data source view.</returns>
        /// <exception cref="System.Data.Common.DbException">Raises when a database driver specific exception has been occurred.</exception>
        public static DataSourceView GenerateDataSourceView(DataSource dataSource, int? commandTimeout, bool postprocessing, bool findRelations, params string[] tableNames)
        {
            if (dataSource == null)
            {
                throw new ArgumentNullException(nameof(dataSource));
            }

            // Only the provider name of the data source is passed; the generator itself receives
            // the whole data source in Generate.
            IDataSourceViewGenerator generator = Factory.CreateDataSourceViewGenerator(dataSource.Provider);
            generator.CommandTimeout = commandTimeout;

            // Relation discovery is independent of postprocessing here, unlike the regenerate and
            // logical-table paths where RelationFinder is tied to postprocessing.
            if (findRelations)
                generator.Tools.Add(new Generation.DataSourceViewTools.RelationFinder(true));

            if (postprocessing)
            {
                // Statistics tools are added after RelationFinder, so they run in the order the
                // tools collection keeps.
                generator.Tools.Add(new Generation.DataSourceViewTools.TableStatisticsProvider());
                generator.Tools.Add(new Generation.DataSourceViewTools.ColumnUniquenessStatisticsProvider());
            }
            return generator.Generate(dataSource, tableNames);
        }

        /// <summary>
        /// Regenerated a relational data source view using corresponding DbConnection
        /// </summary>
        /// <param name="dataSourceView">An instance of the class <see cref="RelationalDataSourceView" />, which represents a data source view that should be regenerated.</param>
        /// <param name="commandTimeout">Time to wait while regenerating a data source view, in seconds.</param>
        /// <param name="postprocessing">Indicates whether tables and columns postprocessing needed or not.</param>
        /// <param name="tableNames">The names of the database tables, which should be described in the regenerated view.</param>
        /// <returns>An instance of the data source view.</returns>
        /// <exception cref="System.Data.Common.DbException">Raises when a database driver specific exception has been occurred.</exception>
        public static DataSourceView RegenerateDataSourceView(DataSourceView dataSourceView, int? commandTimeout, bool postprocessing, params string[] tableNames)
        {
            // Regeneration always uses the first data source of the view; GetDataSource throws if
            // the view is null or has none.
            DataSource dataSource = GetDataSource(dataSourceView);
            IDataSourceViewGenerator generator = Factory.CreateDataSourceViewGenerator(dataSource.Provider);
            generator.CommandTimeout = commandTimeout;

            if (postprocessing)
            {
                // Here RelationFinder is added only with postprocessing, so regenerating without
                // postprocessing never discovers relations.
                generator.Tools.Add(new Generation.DataSourceViewTools.RelationFinder(true));
                generator.Tools.Add(new Generation.DataSourceViewTools.TableStatisticsProvider());
                generator.Tools.Add(new Generation.DataSourceViewTools.ColumnUniquenessStatisticsProvider());
            }
            return generator.Regenerate(dataSourceView, tableNames);
        }
        #endregion

        #region Logical tables management
        /// <summary>
        /// Creates logical table for specified data source view
        /// </summary>
        /// <param name="dataSourceView">An instance of the class <see cref="RelationalDataSourceView"/> representing data source view.</param>
        /// <param name="commandTimeout">Time to wait while regenerating a data source view, in seconds.</param>
        /// <param name="tableName">Name of logical table.</param>
        /// <param name="schemaName">Name of schema in which the logical table will be created.</param>
        /// <param name="text">A SQL statement for logical table.</param>
        /// <param name="postprocessing">Indicates whether tables and columns postprocessing will be performed for the new logical table.</param>
        public static void CreateLogicalTable(DataSourceView dataSourceView, int? commandTimeout, string tableName, string? schemaName, string text, bool postprocessing)
        {
            // Both checks come before GetDataSource, so a bad name or text is reported even when
            // the view itself is null.
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentException("The name of a logical table can't be a null value nor an empty string.");
            }

            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentException("The text of a query for a logical table can't be a null value nor an empty string.");
            }
            // The logical table is attached to the first data source of the view.
            DataSource dataSource = GetDataSource(dataSourceView);

            IDataSourceViewGenerator generator = Factory.CreateDataSourceViewGenerator(dataSource.Provider);
            generator.CommandTimeout = commandTimeout;

            if (postprocessing)
            {
                generator.Tools.Add(new Generation.DataSourceViewTools.RelationFinder(true));
                generator.Tools.Add(new Generation.DataSourceViewTools.TableStatisticsProvider());
                generator.Tools.Add(new Generation.DataSourceViewTools.ColumnUniquenessStatisticsProvider());
            }
            // GenerateUnits adds only the described unit to the existing view instead of
            // rebuilding it.
            generator.GenerateUnits(dataSourceView, new IDataSourceViewUnitDescription[]
            {
                new Generation.DataSourceViewTools.LogicalTableDescription(dataSource.Name, tableName, schemaName, text, string.Empty)
            });
        }

        /// <summary>
        /// Creates logical column for specified data source view and table.
        /// </summary>
        /// <param name="dataSourceView">An instance of the class <see cref="RelationalDataSourceView"/> representing data source view.</param>
        /// <param name="commandTimeout">Time to wait while regenerating a data source view, in seconds.</param>
        /// <param name="table">An instance of the class <see cref="Table"/> which represents table of data source view</param>
        /// <param name="name">Name of logical column.</param>
        /// <param name="text">A SQL expression for logical column.</param>
        public static void CreateLogicalColumn(DataSourceView dataSourceView, int? commandTimeout, Table table, string name, string text)
        {
            // A null dataSourceView is rejected later by GetDataSource, after these argument
            // checks.
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("The name of a logical column can't be a null value nor an empty string.");
            }

            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentException("The text of an expression for a logical column can't be a null value nor an empty string.");
            }
            DataSource dataSource = GetDataSource(dataSourceView);

            IDataSourceViewGenerator generator = Factory.CreateDataSourceViewGenerator(dataSource.Provider);
            generator.CommandTimeout = commandTimeout;

            // No postprocessing tools are added, so the new logical column gets no statistics or
            // relation discovery.
            generator.GenerateUnits(dataSourceView, new IDataSourceViewUnitDescription[]
            {
                new Generation.DataSourceViewTools.LogicalColumnDescription(dataSource.Name, table, name, text ,string.Empty)
            });
        }

        /// <summary>
        /// Creates logical relation on data source view, specified by source and target tables.
        /// </summary>
        /// <param name="dataSourceView">An instance of the class <see cref="RelationalDataSourceView"/> representing data source view.</param>
        /// <param name="name">Name of logical relation</param>
        /// <param name="sourceColumns">Set of columns of source table of relation.</param>
        /// <param name="targetColumns">Set of columns of target table of relation.</param>
        /// <remarks>Both arrays should have the same length and correspond to columns of tables.
        /// <para>All columns from one array should belong to one table</para>
        /// </remarks>
        public static void CreateLogicalRelation(DataSourceView dataSourceView, string name, Column[] sourceColumns, Column[] targetColumns)
        {
            // An empty pair of arrays passes these checks and then fails at sourceColumns[0] with
            // an index exception.
            if (sourceColumns == null)
                throw new ArgumentNullException(nameof(sourceColumns));
            if (targetColumns == null)
                throw new ArgumentNullException(nameof(targetColumns));
            // Columns are paired by position: sourceColumns[i] is matched with targetColumns[i].
            if (sourceColumns.Length != targetColumns.Length)
            {
                throw new ArgumentException("A count of source columns must be equal to a count of target columns.");
            }
            int columnCount = sourceColumns.Length;
            var sourceDataColumns = new DataColumn[columnCount];
            var targetDataColumns = new DataColumn[columnCount];
            for (int index = 0; index < columnCount; index++)
            {
                sourceDataColumns[index] = sourceColumns[index].DataColumn;
                targetDataColumns[index] = targetColumns[index].DataColumn;
                // Types must match exactly per pair; for example an Int32 source column with an
                // Int64 target throws.
                if (sourceDataColumns[index].DataType != targetDataColumns[index].DataType)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "The source column {0} type mismatches target column {1} type", sourceDataColumns[index].ColumnName, targetDataColumns[index].ColumnName));
                }
            }
            // The type check above runs first, so a type mismatch is reported even when the
            // columns also span several tables.
            Table sourceTable = sourceColumns[0].Table;
            if (sourceColumns.Any(column => sourceTable != column.Table))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Source columns can't belong to a several tables."),
                    nameof(sourceColumns));
            }
            Table targetTable = targetColumns[0].Table;
            if (targetColumns.Any(column => targetTable != column.Table))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Target columns can't belong to a several tables."),
                    nameof(targetColumns));
            }
            // The System.Data constraint is built from the underlying DataColumns, with the target
            // columns treated as the child side.
            var dataConstraint = new System.Data.ForeignKeyConstraint(name, sourceDataColumns, targetDataColumns);
            // The constraint is owned by the target table and added to its Constraints before the
            // relation is registered on the view.
            var constraint = new ForeignKeyConstraint(targetTable, dataConstraint);

            targetTable.Constraints.Add(constraint);
            var relation = new LogicalRelation(constraint);
            ((RelationalDataSourceView)dataSourceView).Relations.Add(relation);
        }

        /// <summary>
        /// Creates primary key constraint on data source view, specified by table and columns, that constitute a primary key.
        /// </summary>
        /// <param name="table">An instance of the class <see cref="Table"/> representing a table which have the primary key.</param>
        /// <param name="columns">An arrays of columns that constitute the unique constraint.</param>
        public static void CreateLogicalPrimaryKey(Table table, Column[] columns)
        {
            if (table == null)
                throw new ArgumentNullException(nameof(table));
            // When several unique constraints match the columns, the last one in the enumeration
            // wins.
            UniqueConstraint? constraint = null;
            foreach (UniqueConstraint uniqueConstraint in table.UniqueConstraints)
            {
                bool consists = true;
                // The match is positional and exact: the same columns in the same order, so {A,B}
                // does not match a constraint on {B,A}.
                if (columns.Length == uniqueConstraint.Columns.Count)
                {
                    for (int column = 0; column < columns.Length; column++)
                    {
                        // Columns are compared by reference, not by name.
                        if (columns[column] != uniqueConstraint.Columns[column])
                        {
                            consists = false;
                        }
                    }
                }
                else
                {
                    consists = false;
                }

                if (consists)
                {
                    constraint = uniqueConstraint;
                }
            }

            // An existing matching unique constraint is promoted to primary key instead of adding
            // a duplicate.
            if (constraint != null)
            {
                constraint.IsPrimaryKey = true;
            }
            else
            {
                var addedConstraint = new UniqueConstraint(new ReadOnlyColumnCollection(columns), true);
                table.Constraints.Add(addedConstraint);
                // The name is read after Add, taking the name the underlying data constraint has
                // at that point.
                addedConstraint.DbConstraintName = addedConstraint.DataConstraint.ConstraintName;
            }
        }
        #endregion

        #region GetTableData

        /// <summary>
        ///  A wrapper class for ITableDataRetriever interface. Hides ctor and expose a single static Create() method
        /// </summary>
        private static class TableDataRetrieverFactory
        {
            /// <summary>
            ///  Creates proper instance of ITableDataRetriever for this connection
            /// </summary>
            public static ITableDataRetriever Create(DataSourceView dataSourceView)
            {
                // Only the first data source decides the retriever; the provider name is compared
                // case-insensitively through ToUpper.
                if (dataSourceView.DataSources.First().Provider.ToUpper() == "SQLCLIENT")
                    return new MsSqlTableDataRetriever(dataSourceView);
                return new TableDataRetriever(dataSourceView);
            }
        }

        /// <summary>
        /// A new retriever is created for every call, so no state is kept between calls.
        /// </summary>
        public static IDataReader GetTableData(DataSourceView dataSourceView, Table table, IDictionary<string, Object> parameterValues, GetDataBehavior behavior, int? timeout)
        {
            ITableDataRetriever retriever = TableDataRetrieverFactory.Create(dataSourceView);

            return retriever.RetrieveTableData(table, parameterValues, behavior, timeout);
        }

        #endregion

        /// <summary>
        /// Every manager operation that needs a data source uses the first one of the view; this
        /// throws on a null view or on a view with no data sources.
        /// </summary>
        private static DataSource GetDataSource(DataSourceView dataSourceView)
        {
            if (dataSourceView == null)
                throw new ArgumentNullException(nameof(dataSourceView));
            if (dataSourceView.DataSources.Count == 0)
                throw new ArgumentException("No datasources in given dataSourceView");
            return dataSourceView.DataSources[0];
        }
    }
}
