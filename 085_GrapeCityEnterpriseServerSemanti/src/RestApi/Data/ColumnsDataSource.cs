/*
 * Serves column operations on a relational data source view: listing a bound table's columns,
 * reading column data, adding a database or computed column, and deleting a column. Each
 * model-based entry point turns an entity Guid into the entity's binding table in the model's
 * view. The view must be a RelationalDataSourceView with at least one data source. Database work
 * runs inside a ProcessConnectionStringTokens scope built from the caller's user context. Inserts
 * replace the model's view with the one returned by the generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataModel.RelationalProvider;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.RelationalProvider.Generation.DataSourceViewTools;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Data.Definition;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;

using DataTable = GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition.TableItem;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Data
{
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ColumnsDataSource.cs")]
    static class ColumnsDataSource
    {
        /// <summary>
        /// Returns the columns of the table found under binding, sorted by name. Stored procedure
        /// and logical tables are listed from the view's own column definitions. Other tables are
        /// read back from the database schema. An unknown binding yields an empty array rather than
        /// an error.
        /// </summary>
        public static IEnumerable<ColumnContract> SelectColumns(DataSourceView dsv, string binding,IUserContextProvider userContextProvider)
        {
            if (dsv == null) throw new ArgumentNullException("dsv");
            if (string.IsNullOrEmpty(binding)) throw new ArgumentNullException("binding");
            // The cast throws InvalidCastException if the view is not relational.
            var dbView = (RelationalDataSourceView)dsv;
            var table = dbView.Tables.Find(binding);
            if(table == null)
            {
                return new ColumnContract[0];
            }
            else if (table is StoredProcedureTable || table is LogicalTable)
            {
                // IsExpression is true for any column whose type is not DB, so computed columns
                // are flagged. Sorting uses the friendly name.
                return from x in table.Columns
                       select new ColumnContract { Name = x.FriendlyName, DbName = x.DbColumnName, IsExpression = x.ColumnType != ColumnType.DB } into one
                       orderby one.Name
                       select one;
            }
            else
            {
                // The schema query is narrowed by the table's database schema and table name. The
                // match is then made on DbTableName, not the view's name for the table.
                return GetDbColumns(dsv, table.DbTableName, new SchemaFilter(table.DbSchemaName, table.DbTableName), userContextProvider);
            }
        }

        /// <summary>
        /// Queries the table schema and takes the first TableItem whose Name equals tableName
        /// exactly. Its columns are mapped with Name and DbName both set to the database column
        /// name and IsExpression false. No match gives an empty array.
        /// </summary>
        private static IEnumerable<ColumnContract> GetDbColumns(DataSourceView dataSourceView, string tableName, SchemaFilter filter,IUserContextProvider userContextProvider)
        {
            var table = DataSourceViewExtensions.GetSchema(dataSourceView, SchemaType.Table, filter, userContextProvider).OfType<DataTable>()
                .FirstOrDefault(x => x.Name == tableName);
            if (table == null)
            {
                return new ColumnContract[0];
            }
            else
            {
                // The query is deferred, so the sort runs only when the caller enumerates the
                // result.
                return (from x in table.Columns
                        select new ColumnContract { Name = x.Name, DbName = x.Name, IsExpression = false } into one
                        orderby one.Name
                        select one);
            }
        }

        /// <summary>
        /// Returns a reader over one of two sources. If isBinding is true, it reads the whole bound
        /// table. Otherwise it reads the values of a temporary logical column named resultKey and
        /// built from expression. entityId must parse as a Guid, or the Guid constructor throws.
        /// </summary>
        public static IDataReader GetColumnData(SemanticModel model, string entityId, bool isBinding, string resultKey, string expression,
            GetDataBehavior getDataIncludeData,IUserContextProvider userContextProvider)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            if (string.IsNullOrEmpty(resultKey))
            {
                throw new ArgumentException("The column name should not be null or empty.", "resultKey");
            }
            if (string.IsNullOrEmpty(expression))
            {
                throw new ArgumentException("The SQL expression is incorrect.", "expression");
            }

            var dsv = (RelationalDataSourceView)model.DataSourceView;
            // Only the first data source is used; an empty collection throws here.
            var ds = dsv.DataSources[0];
            var entity = model.FindItem<Entity>(new Guid(entityId));
            var table = dsv.Tables.Find(entity.Binding.Name);
            // Connection string tokens are resolved for this user only while the reader is being
            // created.
            using (ConnectionStringFacility.ProcessConnectionStringTokens(model.DataSourceView, userContextProvider))
            {
                if (isBinding)
                {
                    return DataSourceViewManager.GetTableData(dsv, table, null, getDataIncludeData, model.GetCommandTimeout());
                }
                else
                {
                    // This column is not added to the view; it exists only to fetch data, so its
                    // description is empty.
                    var column = new LogicalColumnDescription(ds.Name, table, resultKey, expression, string.Empty);
                    return column.GetData(dsv,getDataIncludeData, model.GetCommandTimeout());
                }
            }
        }

        /// <summary>
        /// Adds a column to the entity's bound table and returns the name it was stored under. With
        /// isBinding, expression is a database column name. If that column already exists, nothing
        /// is generated and the name is returned as is. Otherwise a logical column is generated
        /// from the SQL expression.
        /// </summary>
        public static string InsertColumn(IGeneratorFactory generatorFactory, IUserContextProvider userContextProvider, SemanticModel model, string entityId, string friendlyName,
            string expression, bool isBinding, string description)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            if (string.IsNullOrEmpty(friendlyName))
            {
                throw new ArgumentException("The column name should not be null or empty.", "friendlyName");
            }
            if (string.IsNullOrEmpty(expression))
            {
                throw new ArgumentException("The SQL expression is incorrect.", "expression");
            }

            var dsv = (RelationalDataSourceView)model.DataSourceView;
            var ds = dsv.DataSources[0];
            var entity = model.FindItem<Entity>(new Guid(entityId));
            var table = dsv.Tables.Find(entity.Binding.Name);

            if (isBinding)
            {
                var column = table.Columns.Find(expression);
                if (column == null)
                {
                    var description2 = new ColumnDescription(ds.Name, table, expression, description);
                    var description3 = new[] { description2 };
                    IDataSourceViewGenerator dataSourceViewGenerator = generatorFactory.CreateDataSourceViewGenerator(ds, model.GetCommandTimeout(), description3);
                    using (var state = ConnectionStringFacility.ProcessConnectionStringTokens(dsv,userContextProvider))
                    {
                        // The regenerated view goes to both the state and the model, so later
                        // lookups see the new column.
                        model.DataSourceView = state.DataSourceView = dataSourceViewGenerator.GenerateUnits(dsv, description3);
                    }
                }
                return expression;
            }
            else
            {
                // A friendly name that is already taken is swapped for a new Guid string, so
                // generation does not clash. For example, adding "Total" when "Total" exists
                // creates a column named by a new Guid. Its FriendlyName is then set to "Total".
                string tempName = (table.Columns.Find(friendlyName) != null) ? Guid.NewGuid().ToString() : friendlyName;
                var description2 = new LogicalColumnDescription(ds.Name, table, tempName, expression, description);
                var descriptions = new[] { description2 };
                IDataSourceViewGenerator generator = generatorFactory.CreateDataSourceViewGenerator(ds, model.GetCommandTimeout(), descriptions);
                using (var state = ConnectionStringFacility.ProcessConnectionStringTokens(dsv,userContextProvider))
                {
                    state.DataSourceView = dsv = (RelationalDataSourceView)generator.GenerateUnits(dsv, descriptions);
                }

                if (string.CompareOrdinal(tempName, friendlyName) != 0)
                {
                    // The table is looked up again in the regenerated view, because the earlier
                    // reference belongs to the old view.
                    table = dsv.Tables.Find(entity.Binding.Name);
                    table.Columns.Find(tempName).FriendlyName = friendlyName;
                }
                // The model receives the view only after any rename, so callers see the final
                // friendly name.
                model.DataSourceView = dsv;
                return tempName;
            }
        }

        /// <summary>
        /// Removes the named column and every non-primary unique constraint that includes it. A
        /// column in a primary key loses those other constraints but stays in the table. A missing
        /// column is a no-op; an unknown entity makes the binding lookup throw.
        /// </summary>
        public static void DeleteColumn(SemanticModel model, Guid entityId, string columnName)
        {
            if (model == null) throw new ArgumentNullException("model");
            if (string.IsNullOrEmpty(columnName)) throw new ArgumentException("The column name should not be null or empty.", "columnName");

            var dsv = (RelationalDataSourceView)model.DataSourceView;
            var entity = model.FindItem<Entity>(entityId);
            var table = dsv.Tables.Find(entity.Binding.Name);
            var column = table.Columns.Find(columnName);
            if (column != null)
            {
                var constraints = (from constraint in table.UniqueConstraints
                                   where (!constraint.IsPrimaryKey) && constraint.Columns.Any(col => col.Equals(column))
                                   select constraint).ToList();
                foreach (var constraint in constraints)
                {
                    table.Constraints.Remove(constraint);
                }
                // The column is removed only when no primary key constraint contains it.
                if ((from constraint in table.UniqueConstraints
                     where constraint.IsPrimaryKey && constraint.Columns.Any(col => col.Equals(column))
                     select constraint).Count() == 0)
                {
                    table.Columns.Remove(column);
                }
            }
        }
    }

    /// <summary>
    /// Describes a column returned by the listing. Name is the friendly name for logical and stored
    /// procedure tables, otherwise the database column name.
    /// </summary>
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ColumnsDataSource.cs")]
    public class ColumnContract
    {
        public string Name { get; set; }

        public string DbName { get; set; }

        /// <summary>
        /// The setter is internal, so only code in this assembly, such as the listing methods, can
        /// mark a column as an expression.
        /// </summary>
        public bool IsExpression { get; internal set; }
    }
}
