/*
 * Lists, looks up, reads and adds tables, views and query-based tables of a relational data source
 * view behind a semantic model, turning both live database schema items and the view's own table
 * definitions into flat TableInfo records. Listings merge database tables, procedures from
 * ProcedureDataSource and the view's query tables, then sort them. Reads and inserts that reach
 * the database run inside a ConnectionStringFacility scope opened on the model's view. Inserts
 * replace model.DataSourceView with the view a generator returns, so callers must read the view
 * back from the model rather than keep an earlier reference. Bindings come from a binding factory
 * made by the generator factory, and DbTableName.ParseFromBinding turns a binding back into schema
 * and table names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GrapeCity.DataModel.RelationalProvider;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.RelationalProvider.Generation.DataSourceViewTools;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Data.Definition;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;
using Column = GrapeCity.DataModel.RelationalProvider.Definition.Column;
using Table = GrapeCity.DataModel.RelationalProvider.Definition.Table;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Data
{
    /// <summary>
    /// Flat record for one table, view, query table or procedure, as returned by the listing and
    /// lookup methods below.
    /// </summary>
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "TablesDataSource.cs")]
    internal class TableInfo
    {
        /// <summary>
        /// Built by a binding factory; for database items it is parsed back into schema and table
        /// name by DbTableName.ParseFromBinding.
        /// </summary>
        public string Binding { get; set; }
        /// <summary>
        /// A field, unlike its neighbours; for database items it holds the bare table name without
        /// schema, and it is the secondary sort key in SelectTables.
        /// </summary>
        public string FriendlyName;
        /// <summary>
        /// Primary sort key in SelectTables; database items get only Table or View here.
        /// </summary>
        public TableType Type { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Records built in this class leave it at its default of false.
        /// </summary>
        public bool IsRestricted { get; set; }
    }
}
namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Data
{
    /// <summary>
    /// Holds no state; every method works on the view passed in or read from the model at call
    /// time.
    /// </summary>
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "TablesDataSource.cs")]
    internal static class TablesDataSource
    {
        /// <summary>
        /// Database items come from an unfiltered schema read, query tables from the view's own
        /// definitions; ProcedureInfo values join the sequence because they are TableInfo records,
        /// and conversion of each item is deferred until the caller enumerates the result.
        /// </summary>
        public static IEnumerable<TableInfo> SelectTables(IGeneratorFactory generatorFactory, IUserContextProvider userContextProvider, RelationalDataSourceView dataSourceView)
        {
            // Only the view is checked; a null factory fails later, during conversion.
            if (dataSourceView == null) throw new ArgumentNullException("dataSourceView");
            IEnumerable<TableInfo> dbTables = GetDbTables(generatorFactory, userContextProvider, dataSourceView, null);
            IEnumerable<TableInfo> dsvTables = GetDsvTables(generatorFactory, dataSourceView, TableType.Query);

            IEnumerable<ProcedureInfo> procedures = ProcedureDataSource.SelectProcedures(generatorFactory, userContextProvider, dataSourceView);

            // Sorting uses the numeric order of TableType, then FriendlyName with the default
            // string comparer, so items of one type appear alphabetically.
            return dbTables.Concat(procedures).Concat(dsvTables).OrderBy(x => x.Type).ThenBy(x => x.FriendlyName);
        }

       

        /// <summary>
        /// Searches only the database schema, not the view's query tables; returns null when
        /// nothing matches.
        /// </summary>
        public static TableInfo SelectTable(IGeneratorFactory generatorFactory,IUserContextProvider userContextProvider, DataSourceView dsv, string binding)
        {
            return FindTable(generatorFactory, userContextProvider, dsv, binding);
        }

        /// <summary>
        /// entityId must be a GUID string, or the Guid constructor throws; the entity must exist
        /// and its binding name must match a table in the view, since both results are used without
        /// a null check.
        /// </summary>
        public static TableInfo SelectTable(IGeneratorFactory generatorFactory, SemanticModel model, string entityId)
        {
            var dataSourceView = (RelationalDataSourceView)model.DataSourceView;
            var entity = model.FindItem<Entity>(new Guid(entityId));
            var table = dataSourceView.Tables.Find(entity.Binding.Name);
            return Convert(generatorFactory, table);
        }

        private static TableInfo FindTable(IGeneratorFactory generatorFactory, IUserContextProvider userContextProvider, DataSourceView dataSourceView, string binding)
        {
            // Splits the binding into schema and table name so the schema read can be filtered.
            var dbTableName = DbTableName.ParseFromBinding(binding);
            return FindTable(generatorFactory, userContextProvider, dataSourceView, dbTableName.TableName, dbTableName.SchemaName);
        }

        private static TableInfo FindTable(IGeneratorFactory generatorFactory, IUserContextProvider userContextProvider, DataSourceView dataSourceView, string name, string schema)
        {
            // Returns the first match of the filtered read, or null when the database has no such
            // table.
            return GetDbTables(generatorFactory, userContextProvider, dataSourceView, new SchemaFilter(schema, name)).FirstOrDefault();
        }

        private static IEnumerable<TableInfo> GetDbTables(IGeneratorFactory generatorFactory, IUserContextProvider userContextProvider, DataSourceView dataSourceView, SchemaFilter filter)
        {
            
            // A null filter returns every table; OfType keeps only TableItem entries and drops any
            // other schema item kind.
            IEnumerable<TableItem> enumerable = dataSourceView.GetSchema(SchemaType.Table, filter, userContextProvider).OfType<TableItem>();
            IEnumerable<TableInfo> tables =
                enumerable.Select(x => Convert(generatorFactory, dataSourceView, x));
            return tables;
        }

        private static IEnumerable<TableInfo> GetDsvTables(IGeneratorFactory generatorFactory, RelationalDataSourceView dataSourceView, TableType type)
        {
            // Keeps only view tables of exactly the requested type, so SelectTables gets query
            // tables without the imported database tables.
            IEnumerable<Table> tables = from table in dataSourceView.Tables where table.Type == type select table;
            return (from x in tables select Convert(generatorFactory, x));
        }

        private static TableInfo Convert(IGeneratorFactory generatorFactory, Table table)
        {
            // A binding factory is made per call for the table's own view, so the binding matches
            // the view that owns the table.
            IBindingFactory bindingFactory = generatorFactory.CreateBindingFactory(table.DataSourceView);
            return new TableInfo
            {
                Binding = bindingFactory.CreateBinding(table).Name,
                FriendlyName = table.FriendlyName,
                Type = table.Type,
                Description = table.Description,
            };
        }

        /// <summary>
        /// Maps a live schema item; the description is always empty because schema items carry none
        /// here.
        /// </summary>
        private static TableInfo Convert(IGeneratorFactory generatorFactory, 
            DataSourceView dataSourceView, 
            TableItem table)
        {
            if (table == null) throw new ArgumentNullException("table");
            return new TableInfo()
            {
                Binding = CreateTableBinding(generatorFactory, dataSourceView, table.Schema, table.Name),
                FriendlyName = table.Name,
                Type = table is View ? TableType.View : TableType.Table,
                Description = string.Empty
            };
        }

        private static string CreateTableBinding(IGeneratorFactory generatorFactory, DataSourceView dsv, string schema, string name)
        {
            IBindingFactory bindingFactory = generatorFactory.CreateBindingFactory(dsv);
            return bindingFactory.CreateTableBinding(name, schema).Name;
        }

        /// <summary>
        /// Tables already defined in the view are read through DataSourceViewManager; any other
        /// binding is treated as a raw database table name and read directly.
        /// </summary>
        public static IDataReader GetTableData(IGeneratorFactory generatorFactory, IUserContextProvider userContextProvider, SemanticModel model,
            string binding, GetDataBehavior behavior)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            if (string.IsNullOrEmpty(binding))
            {
                throw new ArgumentNullException("binding");
            }

            using (ConnectionStringFacility.ProcessConnectionStringTokens(model.DataSourceView, userContextProvider))
            {
                var dataSourceView = (RelationalDataSourceView)model.DataSourceView;
                // Lookup by binding comes first, so a view table wins over a database table with
                // the same name.
                var table = dataSourceView.Tables.Find(binding);
                if (table != null)
                {
                    return DataSourceViewManager.GetTableData(model.DataSourceView, table, null, behavior,
                        model.GetCommandTimeout());
                }

                var dbTableName = DbTableName.ParseFromBinding(binding);
                // The fallback always reads through the first data source of the view.
                var dataSource = dataSourceView.DataSources[0];
                var tableDescription = new TableDescription(dataSource.Name, dbTableName.TableName,
                    dbTableName.SchemaName, "");
                return tableDescription.GetData(dataSourceView, behavior, model.GetCommandTimeout());
            }
        }

        /// <summary>
        /// A non-empty query wins over the binding; with only a binding it behaves like
        /// GetTableData.
        /// </summary>
        public static IDataReader GetQueryData(IGeneratorFactory generatorFactory, IUserContextProvider userContextProvider, SemanticModel model,
            string binding, string query, GetDataBehavior behavior)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            // Example: query empty and binding "dbo.Orders" passes this check and reaches
            // GetTableData; both empty throws.
            if (string.IsNullOrEmpty(query) && string.IsNullOrEmpty(binding))
            {
                throw new ArgumentException("The SQL query and binding cannot be null or empty together.");
            }

            if (!string.IsNullOrEmpty(query))
            {
                using (ConnectionStringFacility.ProcessConnectionStringTokens(model.DataSourceView, userContextProvider))
                {
                    var dataSourceView = (RelationalDataSourceView)model.DataSourceView;
                    var dataSource = dataSourceView.DataSources.First();
                    // The query runs as an ad-hoc logical table named "Query" on the first data
                    // source and is not added to the view.
                    var tableDescription = new LogicalTableDescription(dataSource.Name, "Query", "", query, "");
                    return tableDescription.GetData(dataSourceView, behavior, model.GetCommandTimeout());
                }
            }

            return GetTableData(generatorFactory, userContextProvider, model, binding, behavior);
        }

        /// <summary>
        /// Returns the binding it was given: an existing view table only gains missing columns,
        /// otherwise a new table or view is generated from the parsed binding.
        /// </summary>
        public static string InsertTable(IGeneratorFactory generatorFactory, IUserContextProvider userContextProvider, SemanticModel model, string name,
            string description, string binding, TableType tableType)
        {
            if (model == null) throw new ArgumentNullException("model");
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("The table name should not be null or empty.");
            if (string.IsNullOrEmpty(binding))
            {
                throw new ArgumentException("The binding cannot be empty or null to create a table.", "binding");
            }

            // Query tables are rejected here; they are added through InsertQuery.
            if (tableType != TableType.Table && TableType.View != tableType)
            {
                throw new ArgumentException("The table type should be table or view.");
            }
            var dataSourceView = (RelationalDataSourceView)model.DataSourceView;
            var dataSource = dataSourceView.DataSources[0];
            var table = dataSourceView.Tables.Find(binding);

            // An existing table is refreshed instead of duplicated, so calling this twice with one
            // binding is harmless.
            if (table != null)
            {
                UpdateTable(generatorFactory, userContextProvider, model, table);
                return binding;
            }

            var dbTableName = DbTableName.ParseFromBinding(binding);

            // One description, table or view according to tableType, built from the parsed schema
            // and name on the first data source.
            var tableDescriptions = new[] {
                    tableType == TableType.Table ? new TableDescription(dataSource.Name, dbTableName.TableName, dbTableName.SchemaName, description)
                    : new ViewDescription(dataSource.Name, dbTableName.TableName, dbTableName.SchemaName, description)
                };

            IDataSourceViewGenerator dsvGenerator = generatorFactory.CreateDataSourceViewGenerator(dataSource, model.GetCommandTimeout(), tableDescriptions);
            using (ConnectionStringFacility.IDataSourceViewState dataSourceViewState = ConnectionStringFacility.ProcessConnectionStringTokens(dataSourceView, userContextProvider))
            {
                // The generated view is stored both in the scope state and on the model, so later
                // lookups through model.DataSourceView see the new table.
                model.DataSourceView = dataSourceViewState.DataSourceView = dsvGenerator.GenerateUnits(dataSourceView, tableDescriptions);
            }
            return binding;
        }

        /// <summary>
        /// Adds a query-based table and returns the binding made for it; when the given binding
        /// already names a view table, that binding is returned and the query is ignored.
        /// </summary>
        public static string InsertQuery(IGeneratorFactory generatorFactory, IUserContextProvider userContextProvider, SemanticModel model, string name,
            string description, string binding, string query)
        {
            if (model == null) throw new ArgumentNullException("model");
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("The table name should not be null or empty.");
            if (string.IsNullOrEmpty(query) && string.IsNullOrEmpty(binding))
            {
                throw new ArgumentException("The SQL query and binding cannot be null or empty together.");
            }
            var dataSourceView = (RelationalDataSourceView)model.DataSourceView;
            var dataSource = dataSourceView.DataSources[0];

            if (!string.IsNullOrEmpty(binding))
            {
                var existingTable = dataSourceView.Tables.Find(binding);
                if (existingTable != null)
                {
                    return binding;
                }
            }

            // Example: name "Sales" while a table or procedure "Sales" exists in the empty schema
            // gives a new GUID string as table name, though FriendlyName still becomes "Sales".
            string tableName = IsUniqueName(generatorFactory, userContextProvider, dataSourceView, name, "") ? name : Guid.NewGuid().ToString();
            var tableDescriptions = new[] { new LogicalTableDescription(dataSource.Name, tableName, "", query, description) };
            IDataSourceViewGenerator dsvGenerator = generatorFactory.CreateDataSourceViewGenerator(dataSource, model.GetCommandTimeout(), tableDescriptions);

            using (ConnectionStringFacility.IDataSourceViewState dataSourceViewState = ConnectionStringFacility.ProcessConnectionStringTokens(dataSourceView, userContextProvider))
            {
                // The local is reassigned to the generated view so the Find below sees the new
                // table; the cast is needed for its Tables collection.
                dataSourceViewState.DataSourceView = dataSourceView =
                    (RelationalDataSourceView)dsvGenerator.GenerateUnits(dataSourceView, tableDescriptions);
            }

            // Looked up by the name chosen above and the empty schema the description used.
            var table = dataSourceView.Tables.Find(tableName, string.Empty);
            table.FriendlyName = name;
            // The model gets the view only after the friendly name is set on its table.
            model.DataSourceView = dataSourceView;

            IBindingFactory bindingFactory = generatorFactory.CreateBindingFactory(dataSourceView);
            // The returned binding comes from the new table and can differ from the binding passed
            // in.
            return bindingFactory.CreateBinding(table).Name;
        }

        /// <summary>
        /// Adds to a table already in the view the columns its database table has gained since.
        /// The columns already there are kept, so what is bound to them stays valid.
        /// </summary>
        private static void UpdateTable(IGeneratorFactory generatorFactory, IUserContextProvider userContextProvider, SemanticModel model, Table table)
        {
            var dataSourceView = (RelationalDataSourceView)model.DataSourceView;
            var dataSource = dataSourceView.DataSources[0];
            // Reads the live table by the view table's database schema and name, not by its
            // binding.
            var dbTable = dataSourceView.GetSchema(SchemaType.Table, new SchemaFilter(table.DbSchemaName, table.DbTableName), userContextProvider)
                .OfType<TableItem>()
                .FirstOrDefault();
            if (dbTable == null)
            {
                return;
            }

            // Columns are matched by exact, case-sensitive DbColumnName; example: view has ID and
            // Name, database has ID, Name and Email, so only Email is described.
            var columnDescriptions = dbTable.Columns
                .Where(x => table.Columns.All(c => c.DbColumnName != x.Name))
                .Select(x => new ColumnDescription(dataSource.Name, table, x.Name, string.Empty))
                .ToArray();
            // Nothing new means no generator run and the model's view stays unchanged.
            if (columnDescriptions.Length == 0)
            {
                return;
            }

            IDataSourceViewGenerator dsvGenerator = generatorFactory.CreateDataSourceViewGenerator(dataSource, model.GetCommandTimeout(), columnDescriptions);
            using (ConnectionStringFacility.IDataSourceViewState dataSourceViewState = ConnectionStringFacility.ProcessConnectionStringTokens(dataSourceView, userContextProvider))
            {
                model.DataSourceView = dataSourceViewState.DataSourceView = dsvGenerator.GenerateUnits(dataSourceView, columnDescriptions);
            }
        }

        /// <summary>
        /// A name counts as unique only if neither a view table nor a procedure in that schema uses
        /// it.
        /// </summary>
        private static bool IsUniqueName(IGeneratorFactory generatorFactory, IUserContextProvider userContextProvider, RelationalDataSourceView dataSourceView, string name, string schemaName)
        {
            return dataSourceView.Tables.Find(name, schemaName) == null &&
                   ProcedureDataSource.SelectProcedure(generatorFactory, userContextProvider, dataSourceView, name, schemaName) == null;
        }

        /// <summary>
        /// Rebuilds a relation against the current view's columns; returns null when any source or
        /// target column can't be resolved.
        /// </summary>
        private static LogicalRelationDescription BuildRelationDescription(string dataSourceName, RelationalDataSourceView dataSourceView, string name, string description,
            IEnumerable<Column> sourceColumns, IEnumerable<Column> targetColumns)
        {
            var source = ResolveColumns(dataSourceView, sourceColumns);
            var target = ResolveColumns(dataSourceView, targetColumns);
            if (source == null || target == null) return null;

            var relationDescription = new LogicalRelationDescription(dataSourceName, "Sidewinder", source, target, name, description);
            return relationDescription;
        }

        /// <summary>
        /// Maps columns from another view onto this one by database table, schema and column name,
        /// keeping their order; one missing table or column makes the whole result null, while
        /// empty input gives an empty collection.
        /// </summary>
        private static Collection<Column> ResolveColumns(RelationalDataSourceView dataSourceView, IEnumerable<Column> oldColumns)
        {
            var newCollection = new Collection<Column>();
            foreach (var oldColumn in oldColumns)
            {
                var table = dataSourceView.Tables.Find(oldColumn.Table.DbTableName, oldColumn.Table.DbSchemaName);
                if (table == null) return null;

                var column = table.Columns.Find(oldColumn.DbColumnName);
                if (column == null) return null;

                newCollection.Add(column);
            }

            return newCollection;
        }

        /// <summary>
        /// Compares its own nested Column type, which hides the Column alias inside this class, by
        /// Name and DataType.
        /// </summary>
        internal class ColumnComparer : IEqualityComparer<ColumnComparer.Column>
        {
            /// <summary>
            /// Ignores order; Intersect yields distinct items, so duplicates fail: {A,A} against
            /// {A,B} has counts 2 and 2 but an intersection of 1, giving false, while {A,B} against
            /// {B,A} gives true.
            /// </summary>
            internal static bool AreSame(ICollection<Column> collection1, ICollection<Column> collection2)
            {
                if (collection1.Count != collection2.Count) return false;
                return collection1.Intersect(collection2, new ColumnComparer()).Count() == collection1.Count;
            }

            public bool Equals(Column x, Column y)
            {
                // Covers the same reference and both null before the null check.
                if (x == y) return true;
                if (x == null || y == null) return false;

                return x.Name == y.Name && x.DataType == y.DataType;
            }

            public int GetHashCode(Column parameter)
            {
                if (parameter == null) return 0;

                // Hashing by Name alone agrees with Equals, since equal columns always share a
                // name.
                return parameter.Name != null ? parameter.Name.GetHashCode() : 0;
            }

            internal class Column
            {
                public string Name { get; set; }
                public Type DataType { get; set; }
            }
        }
    }
}
