/*
 * Builds a description of an embedded data source's tables, columns and, optionally, foreign keys
 * from the column and foreign-key listings that a bridge returns as DataTables. Resolve picks one
 * of two paths. The standard path lists tables and relations filtered by the configured
 * restrictions. The aggressive path lists foreign keys with an empty restriction set, walks them
 * outward from each restricted table to collect every connected table, then lists columns for just
 * those tables. Every table list passes through a binding validator, which flags the columns it
 * rejects as unsupported. Each Resolve call queries the bridge again.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices
{
    internal class DataSourceSchemaResolver : IDataSourceSchemaResolver
    {
        private readonly IDataSourceBridge _datasourceBridge;
        /// <summary>
        /// Schema and table pairs handed to the bridge listings unless a call passes its own array.
        /// They are also the starting points of the aggressive walk.
        /// </summary>
        private readonly (string /* schema */, string /* table */)[] _restrictions;
        private readonly bool _convertRelations, _findRelativeTables;
        private readonly ILogger _logger;
        private IDataSourceUtility _dsUtility;
        private IBindingValidatorFactory _bindingValidatorFactory;

        public DataSourceSchemaResolver(IDataSourceBridge datasourceBridge,
            (string /* schema */, string /* table */)[] restrictions,
            bool convertRelations,
            bool findRelativeTables,
            ILogger logger,
            IDataSourceUtility dsUtility,
            IBindingValidatorFactory bindingValidatorFactory)
        {
            _datasourceBridge = datasourceBridge;
            _restrictions = restrictions;
            _convertRelations = convertRelations;
            // Related-table discovery needs relations to be converted and at least one restriction
            // to start walking from. For example, convertRelations false with findRelativeTables
            // true still gives false, so Resolve takes the standard path.
            _findRelativeTables = _convertRelations && restrictions.Any() && findRelativeTables;
            _logger = logger;
            _dsUtility = dsUtility;
            _bindingValidatorFactory = bindingValidatorFactory;
        }

        public IDatasourceSchema Resolve(IEmbeddedDataSource datasource)
        {
            if (!_findRelativeTables)
            {
                return StandardResolveImpl(datasource);
            }
            return AggresiveResolveImpl(datasource);
        }

        /// <summary>
        /// Reads the embedded form of the data source and resolves that.
        /// </summary>
        public IDatasourceSchema Resolve(IDataSource datasource) => Resolve(datasource.Read<IEmbeddedDataSource>());

        private IDatasourceSchema AggresiveResolveImpl(IEmbeddedDataSource ds)
        {
            var schemaRoot = new DataSourceSchema { Provider = ds.Provider };

            // An empty array rather than null overrides _restrictions, because CreateRelations
            // only falls back to the field on null. The bridge is therefore asked for foreign keys
            // under no restriction.
            var allForeignKeys = CreateRelations(ds, Array.Empty<(string schema, string table)>());
            // Doubles as the visited set for the walk and as the final list of tables to describe.
            var resolvedTables = new List<(string schema, string table)>();
            foreach (var restriction in _restrictions)
            {
                var (schema, table) = restriction;
                RecursivelyResolveRelativeTables(schema, table, allForeignKeys, resolvedTables);
            }

            // CreateTables adds column-less entries for walked tables that have no column rows, so
            // every discovered table appears.
            schemaRoot.Tables = CreateTables(ds, resolvedTables.ToArray());
            // Keeps a key if either its referencing or its referenced end matches a kept table by
            // schema and name.
            schemaRoot.ForeignKeys = allForeignKeys.Where(fk => schemaRoot.Tables.Any(t => fk.Schema == t.Schema && fk.ReferencingTable == t.Name || fk.ReferencedSchema == t.Schema && fk.ReferencedTable == t.Name)).ToList();

            return schemaRoot;
        }

        /// <summary>
        /// Depth-first walk that follows keys in both directions from the given table. Example:
        /// starting at Orders with keys Orders→Customers and OrderLines→Orders, it visits Orders,
        /// then Customers, then OrderLines. Matching uses exact string equality, so two null
        /// schemas compare equal.
        /// </summary>
        private void RecursivelyResolveRelativeTables(string schema, string table, IReadOnlyList<IForeignKey> allForeignKeys, IList<(string schema, string table)> currentResolvedTables)
        {
            // Stops revisits, which also ends cycles such as A→B→A. The check is a linear scan of
            // the list.
            if (currentResolvedTables.Any(r => r.schema == schema && r.table == table))
            {
                return;
            }

            currentResolvedTables.Add((schema, table));

            // find direct referenced tables
            foreach (var fk in allForeignKeys.Where(fk => fk.Schema == schema && fk.ReferencingTable == table))
            {
                RecursivelyResolveRelativeTables(fk.ReferencedSchema, fk.ReferencedTable, allForeignKeys, currentResolvedTables);
            }

            // find direct referencing tables
            foreach (var fk in allForeignKeys.Where(fk => fk.ReferencedSchema == schema && fk.ReferencedTable == table))
            {
                RecursivelyResolveRelativeTables(fk.Schema, fk.ReferencingTable, allForeignKeys, currentResolvedTables);
            }
        }

        private IDatasourceSchema StandardResolveImpl(IEmbeddedDataSource ds)
        {
            var schemaRoot = new DataSourceSchema { Provider = ds.Provider, Tables = CreateTables(ds) };
            // With relation conversion off, ForeignKeys is an empty list, not null.
            schemaRoot.ForeignKeys = _convertRelations ? CreateRelations(ds) : new List<ForeignKey>();
            return schemaRoot;
        }

        private IReadOnlyList<IForeignKey> CreateRelations(IEmbeddedDataSource ds, (string schema, string table)[] overridedRestrictions = null)
        {
            // For providers in the no-schema set, both ends of each key get a null schema,
            // matching the null table schemas that CreateTables produces for them.
            bool forceNoSchema = Constants.PROVIDER_WITH_NO_SCHEMA.Contains(ds.Provider);
            // Each row becomes a many-to-one key from a referencing column to a referenced column,
            // named table_referencedTable. Rows where both table names are equal are dropped
            // whatever their schemas.
            var foreignKeys = _datasourceBridge.ListForeignKeys(ds.Provider, ds.ConnectionString, overridedRestrictions ?? _restrictions).Rows.Cast<DataRow>()
                .Select(dr => new ForeignKey
                {
                    Name = dr["Table"]?.ToString() + "_" + dr["ReferencedTable"],
                    Schema = forceNoSchema ? null : dr["Schema"]?.ToString(),
                    ReferencingTable = dr["Table"]?.ToString(),
                    ReferencingColumn = dr["Column"]?.ToString(),
                    ReferencedSchema = forceNoSchema ? null : dr["ReferencedSchema"]?.ToString(),
                    ReferencedTable = dr["ReferencedTable"]?.ToString(),
                    ReferencedColumn = dr["ReferencedColumn"]?.ToString(),
                    Cardinality = Cardinality.ManyToOne
                })
                .Where(fk => fk.ReferencingTable != fk.ReferencedTable).ToList();

            // Only names shared by two or more keys are changed. Two Orders→Customers keys become
            // Orders_Customers_1 and Orders_Customers_2, while a unique name stays as it is. The
            // groups hold the same instances as foreignKeys, so the renaming shows up in the
            // returned list.
            foreignKeys.GroupBy(fk => fk.Name)
                .Where(g => g.Count() > 1)
                .Select(g => g.ToList())
                .ToList()
                .ForEach(g => Enumerable.Range(0, g.Count).ToList()
                                        .ForEach(index => g[index].Name += $"_{index + 1}"));

            return foreignKeys;
        }

        private IReadOnlyList<ITableSchema> CreateTables(IEmbeddedDataSource ds, (string schema, string table)[] overridedRestrictions = null)
        {
            bool forceNoSchema = Constants.PROVIDER_WITH_NO_SCHEMA.Contains(ds.Provider);
            DataTable columns = _datasourceBridge.ListColumns(ds.Provider, ds.ConnectionString, overridedRestrictions ?? _restrictions);
            // Only some listings carry a TypeSupplement column; without it, every subtype is null.
            var hasSubType = columns.Columns.Contains("TypeSupplement");
            // One row per column, grouped into one table per schema and name pair, with columns
            // kept in row order. IsNullable is the inverse of NotNull, so a DBNull or non-boolean
            // NotNull gives false. IsUnique is true only for a boolean true, and a DBNull
            // IsContainTimeZone gives false.
            var tableSchemas = columns.Rows.Cast<DataRow>().Select(dr =>
                (colName: dr["ColumnName"]?.ToString(),
                 dataType: dr["DataType"] as Type,
                 subType: hasSubType ? dr["TypeSupplement"]?.ToString() : null,
                 tableSchema: forceNoSchema ? null : dr["TableSchema"]?.ToString(),
                 tableName: dr["TableName"]?.ToString(),
                 isNotNull: dr["NotNull"] != null ? dr["NotNull"] is bool notNull ? !notNull : false : true,
                 isUnique: dr["IsUnique"] != null ? dr["IsUnique"] is bool unique ? unique : false : false,
                 isContainTimeZone: dr["IsContainTimeZone"] != null && dr["IsContainTimeZone"] != DBNull.Value && (bool)dr["IsContainTimeZone"])
            )
            .GroupBy(col => (col.tableSchema, col.tableName))
            .Select(g => new TableSchema()
            {
                Name = g.Key.tableName,
                Schema = g.Key.tableSchema,
                Columns = g.Select(gg => new ColumnSchema()
                {
                    Name = gg.colName,
                    IsNullable = gg.isNotNull,
                    IsUnique = gg.isUnique,
                    DbDataType = gg.dataType,
                    TypeSupplement = gg.subType,
                    IsContainTimeZone = gg.isContainTimeZone,
                    IsUnsupported = false
                }).ToList()
            })
            .ToList();

            // Only the aggressive path passes a non-empty array here. Restricted tables that have
            // no column rows are added with empty column lists.
            if (overridedRestrictions?.Length > 0)
            {
                // The GroupBy above leaves one table per schema and name pair, so the dictionary
                // keys stay distinct unless a provider's schemas are nulled here but not in the
                // grouping.
                var map = tableSchemas.ToDictionary(p => (p.Name, Constants.PROVIDER_WITH_NO_SCHEMA.Contains(ds.Provider.ToLower()) ? null : p.Schema));
                var restrictions = overridedRestrictions.Where(restriction => !map.ContainsKey((restriction.table, restriction.schema)));
                tableSchemas.AddRange(restrictions.Select(p => new TableSchema() { Name = p.table, Schema = p.schema, Columns = new List<ColumnSchema>() }));
            }

            return ValidateEntityAndAttribute(tableSchemas, ds);
        }

        /// <summary>
        /// The validator is created once per data source and disposed on return. Each table is
        /// checked as a database-table binding under its fully qualified name, with its column
        /// names. If the entity passes, each column is replaced by a copy whose IsUnsupported is
        /// true when attribute validation fails. If it fails, the columns keep IsUnsupported false.
        /// </summary>
        private List<TableSchema> ValidateEntityAndAttribute(List<TableSchema> tableSchemas, IEmbeddedDataSource ds)
        {
            using var bindingValidator = _bindingValidatorFactory.CreateValidator(ds);
            foreach (var schema in tableSchemas)
            {
                var entityBinding = new EntityBindingViewModel()
                {
                    BindingType = ViewModelEntityBindingType.DatabaseTable,
                    Schema = schema.Schema,
                    Table = schema.Name,
                    Binding = _dsUtility.GetFullyQualifiedName(schema.Schema, schema.Name, null)
                };

                // The binding type is always DatabaseTable here, so the custom SQL flag passed to
                // BindingStruct is false.
                if (bindingValidator.ValidateEntity(new BindingStruct(entityBinding.Binding, entityBinding.BindingType == ViewModelEntityBindingType.CustomSQLTable), schema.Columns.Select(c => c.Name), out _))
                {
                    // Columns are exposed as read-only interfaces, so they are rebuilt as copies
                    // instead of being set in place. Column names are quoted before attribute
                    // validation.
                    schema.Columns = schema.Columns.Select(col => new ColumnSchema()
                    {
                        Name = col.Name,
                        IsNullable = col.IsNullable,
                        IsUnique = col.IsUnique,
                        DbDataType = col.DbDataType,
                        TypeSupplement = col.TypeSupplement,
                        IsContainTimeZone = col.IsContainTimeZone,
                        IsUnsupported = !bindingValidator.ValidateAttribute(new BindingStruct(entityBinding.Binding, entityBinding.BindingType == ViewModelEntityBindingType.CustomSQLTable), new BindingStruct(_dsUtility.QuoteName(col.Name), false), null, out _),
                    }).ToList();
                }
            }
            return tableSchemas;
        }

        class DataSourceSchema : IDatasourceSchema
        {
            public string Provider { get; set; }
            public IReadOnlyList<ITableSchema> Tables { get; set; }
            public IReadOnlyList<IForeignKey> ForeignKeys { get; set; }
        }

        class TableSchema : ITableSchema
        {
            public string Name { get; set; }
            public string Schema { get; set; }
            public IReadOnlyList<IColumnSchema> Columns { get; set; }
        }

        class ColumnSchema : IColumnSchema
        {
            public string Name { get; set; }
            public Type DbDataType { get; set; }
            public bool IsNullable { get; set; }
            public bool IsUnique { get; set; }
            public string TypeSupplement { get; set; }
            /// <summary>
            /// Nullable so that consumers can tell an unset value apart from false, although this
            /// resolver always sets both.
            /// </summary>
            public bool? IsContainTimeZone { get; set; }
            public bool? IsUnsupported { get; set; }
        }

        class ForeignKey : IForeignKey
        {
            public string Name { get; set; }
            public string Schema { get; set; }
            public string ReferencingTable { get; set; }
            public string ReferencingColumn { get; set; }
            public string ReferencedSchema { get; set; }
            public string ReferencedTable { get; set; }
            public string ReferencedColumn { get; set; }
            public Cardinality Cardinality { get; set; }
        }
    }
}
