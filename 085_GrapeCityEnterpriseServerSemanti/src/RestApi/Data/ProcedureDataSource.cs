/*
 * Connects a relational data source view with REST-facing stored procedure metadata. It lists or
 * looks up procedures from the live database schema and turns each into a ProcedureInfo that
 * carries a binding and a support flag for every parameter. It also adds, refreshes or queries
 * stored procedure tables inside a semantic model. Model changes are made by building description
 * objects and passing them to a generator from the factory, which returns a new data source view;
 * the model is then pointed at that view. Database work is wrapped in the disposable state
 * returned by ProcessConnectionStringTokens, and generation steps hand the newest view to that
 * state before it is disposed.
 */
using GrapeCity.Enterprise.Server.Semantic.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.RelationalProvider.Generation.DataSourceViewTools;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Data.Definition;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Resources;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;
using DbTableName = GrapeCity.DataModel.RelationalProvider.Definition.DbTableName;
using Column = GrapeCity.DataModel.RelationalProvider.Definition.Column;
using SchemaColumn = GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition.Column;
using Parameter = GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition.Parameter;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Data
{
    /// <summary>
    /// Stateless helpers; every method takes the factory, user context and view or model it needs
    /// as arguments, so no data is shared between calls.
    /// </summary>
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ProcedureDataSource.cs")]
    static class ProcedureDataSource
    {
        /// <summary>
        /// The schema query runs when this is called, but because Select is lazy, each Procedure is
        /// converted only as the caller enumerates the result.
        /// </summary>
        public static IEnumerable<ProcedureInfo> SelectProcedures(IGeneratorFactory generatorFactory, IUserContextProvider userContextProvider, DataSourceView dataSourceView)
        {
            var source = GetSchema(userContextProvider, dataSourceView);
            return source.Select(x => Convert(generatorFactory, dataSourceView, x));
        }

        /// <summary>
        /// Returns null when no procedure matches the name and schema parsed from the binding.
        /// </summary>
        public static ProcedureInfo SelectProcedure(IGeneratorFactory generatorFactory, IUserContextProvider userContextProvider, DataSourceView dataSourceView, string binding)
        {
            return FindProcedure(generatorFactory, userContextProvider, dataSourceView, binding);
        }

        public static ProcedureInfo SelectProcedure(IGeneratorFactory generatorFactory, IUserContextProvider userContextProvider, DataSourceView dataSourceView, string name, string schema)
        {
            return FindProcedure(generatorFactory, userContextProvider, dataSourceView, name, schema);
        }

        /// <summary>
        /// Parameters whose mode flags lack the Input bit are unsupported whatever their type.
        /// </summary>
        static bool IsSupportedParameter(Parameter parameter)
        {
            var isInput = (parameter.Mode & ParameterMode.Input) != 0;
            return isInput && IsSupportedParameterType(parameter.DataType);
        }

        /// <summary>
        /// Goes by TypeCode, so an enum counts as its underlying integer type, while
        /// Nullable&lt;int&gt;, Guid, byte[] and other types reporting TypeCode.Object are
        /// rejected, as are DBNull and Empty.
        /// </summary>
        static bool IsSupportedParameterType(Type type)
        {
            if (type == null)
                return false;

            var code = Type.GetTypeCode(type);
            switch (code)
            {
                // boolean and char
                case TypeCode.Boolean:
                case TypeCode.Char:

                // numerics
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:

                // datetime
                case TypeCode.DateTime:

                // string
                case TypeCode.String:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Splits the binding into table name and schema, then defers to the name/schema overload.
        /// </summary>
        static ProcedureInfo FindProcedure(IGeneratorFactory generatorFactory, IUserContextProvider userContextProvider, DataSourceView dataSourceView, string binding)
        {
            var table = DbTableName.ParseFromBinding(binding);
            return FindProcedure(generatorFactory, userContextProvider, dataSourceView, table.TableName, table.SchemaName);
        }

        /// <summary>
        /// The schema query is filtered to a single schema and name, so the first converted match
        /// is the answer, or null when the database has no such procedure.
        /// </summary>
        static ProcedureInfo FindProcedure(IGeneratorFactory generatorFactory, IUserContextProvider userContextProvider, DataSourceView dataSourceView, string name, string schema)
        {
            var source = GetSchema(userContextProvider, dataSourceView, new SchemaFilter(schema, name));
            return source.Select(x => Convert(generatorFactory, dataSourceView, x)).FirstOrDefault();
        }

        /// <summary>
        /// Adds a stored procedure table to the model, or refreshes it in place when the view
        /// already holds a procedure with the same database name and schema; in that case the given
        /// binding is returned unchanged.
        /// </summary>
        public static string InsertProcedure(IGeneratorFactory generatorFactory, IUserContextProvider userContextProvider, SemanticModel model, string name, string description, string binding, IEnumerable<ProcedureParameterDescription> parameters)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("The table name cannot be null or empty.");

            if (string.IsNullOrEmpty(binding))
                throw new ArgumentException("The procedure binding cannot be null or empty.");

            // The model's view is assumed to be relational, and only its first data source is
            // used.
            var dataSourceView = (RelationalDataSourceView)model.DataSourceView;
            var dataSource = dataSourceView.DataSources.First();
            var table = DbTableName.ParseFromBinding(binding);
            var dbSchemaName = table.SchemaName;
            var dbTableName = table.TableName;

            var oldProcedure = dataSourceView.Tables.Find(dbTableName, dbSchemaName) as StoredProcedureTable;
            if (oldProcedure != null)
            {
                UpdateProcedure(generatorFactory, userContextProvider, model, oldProcedure, parameters);
                return binding;
            }
            else
            {
                // The generator builds the procedure table from this description, including the
                // caller's parameter values.
                var description1 = new ProcedureDescription(dataSource.Name, dbTableName, dbSchemaName, parameters);
                var args = new[] { description1 };
                var generator = generatorFactory.CreateDataSourceViewGenerator(dataSource, model.GetCommandTimeout(), args);

                using (var state = dataSourceView.ProcessConnectionStringTokens(userContextProvider))
                {
                    // GenerateUnits returns a new view; the local, the state and later the model
                    // are all moved to it, so lookups after this point must use the new view.
                    state.DataSourceView = dataSourceView = (RelationalDataSourceView)generator.GenerateUnits(dataSourceView, args);
                }

                var procedure = (StoredProcedureTable)dataSourceView.Tables.Find(dbTableName, dbSchemaName);
                // The friendly name is set after generation because the generator only knows the
                // database name and schema.
                procedure.FriendlyName = name;
                model.DataSourceView = dataSourceView;

                // The returned binding comes from the factory for the new view, so it may differ
                // from the binding string passed in.
                var bindingFactory = generatorFactory.CreateBindingFactory(dataSourceView);
                return bindingFactory.CreateBinding(procedure).Name;
            }
        }

        /// <summary>
        /// Runs the procedure named by the binding with the given parameters and returns its rows
        /// as a reader.
        /// </summary>
        public static IDataReader GetData(
            IUserContextProvider userContextProvider, SemanticModel model,
            string binding, IEnumerable<ProcedureParameterDescription> parameters, GetDataBehavior behavior)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (string.IsNullOrEmpty(binding))
            {
                throw new ArgumentException("The procedure binding cannot be null or empty.");
            }

            var dataSourceView = (RelationalDataSourceView) model.DataSourceView;
            var dataSource = dataSourceView.DataSources[0];
            var table = DbTableName.ParseFromBinding(binding);

            var description = new ProcedureDescription(dataSource.Name, table.TableName, table.SchemaName, parameters);

            // Connection string tokens are processed only for the call that creates the reader;
            // the scope is disposed as soon as the reader is returned.
            using (model.DataSourceView.ProcessConnectionStringTokens(userContextProvider))
            {
                return description.GetData(dataSourceView, behavior, model.GetCommandTimeout());
            }
        }

        /// <summary>
        /// Returns the element name of the procedure column matching the binding, generating the
        /// column first when the procedure does not have it yet.
        /// </summary>
        public static string InsertColumn(IGeneratorFactory generatorFactory, IUserContextProvider userContextProvider, SemanticModel model, StoredProcedureTable procedure, IEnumerable<ProcedureParameterDescription> parameters, string binding)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));
            if (procedure == null) throw new ArgumentNullException(nameof(procedure));

            var procedureColumn = procedure.Columns.Find(binding);
            // An existing column short-circuits without touching the database or the model.
            if (procedureColumn != null)
                return procedureColumn.ElementName;

            var dataSourceView = (RelationalDataSourceView)model.DataSourceView;
            var dataSource = dataSourceView.DataSources.First();

            using (var state = dataSourceView.ProcessConnectionStringTokens(userContextProvider))
            {
                var column = new ProcedureColumnDescription(dataSource.Name, procedure, binding, parameters);
                var args = new[] { column };
                var generator = generatorFactory.CreateDataSourceViewGenerator(dataSource, model.GetCommandTimeout(), args);
                state.DataSourceView = dataSourceView = (RelationalDataSourceView)generator.GenerateUnits(dataSourceView, args);
            }

            // The procedure object passed in belongs to the old view, so it is looked up again by
            // database name and schema in the regenerated view.
            procedure = dataSourceView.Tables.Find(procedure.DbTableName, procedure.DbSchemaName) as StoredProcedureTable;
            if (procedure != null)
            {
                procedureColumn = procedure.Columns.Find(binding);
                if (procedureColumn != null)
                {
                    // The model adopts the new view only when the column really appeared;
                    // otherwise null is returned and the model keeps its old view.
                    model.DataSourceView = dataSourceView;
                    return procedureColumn.ElementName;
                }
            }

            return null;
        }

        /// <summary>
        /// Refreshes a procedure table from the current database schema. It returns true when the
        /// procedure was removed because it no longer exists, or when it was regenerated and found
        /// again, and false when regeneration was skipped or the procedure cannot be found
        /// afterwards.
        /// </summary>
        public static bool UpdateProcedure(
            IGeneratorFactory generatorFactory, IUserContextProvider userContextProvider, SemanticModel model, StoredProcedureTable procedure,
            IEnumerable<ProcedureParameterDescription> parameters)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (procedure == null)
            {
                throw new ArgumentNullException(nameof(procedure));
            }

            if (parameters == null)
            {
                throw new ArgumentNullException(nameof(parameters));
            }

            var dataSourceView = (RelationalDataSourceView) model.DataSourceView;
            var dataSource = dataSourceView.DataSources.First();
            var dbSchemaName = procedure.DbSchemaName;
            var dbTableName = procedure.DbTableName;

            // Relations touching the procedure are copied to plain values before the table is
            // removed, because they must be deleted with it and rebuilt against the regenerated
            // columns.
            var foreignKeys = dataSourceView.Relations
                .Where(x => x.DestinationTable == procedure || x.SourceTable == procedure)
                .Select(x => new
                    {
                        Object = x, Name = x.Name, x.Description, x.SourceColumns, x.DestinationColumns
                    })
                .ToArray();

            // The live schema is queried with a schema-and-name filter; null means the database no
            // longer has the procedure.
            var oldProcedure = GetSchema(userContextProvider, dataSourceView, new SchemaFilter(dbSchemaName, dbTableName)).FirstOrDefault();
            if (oldProcedure == null)
            {
                // The procedure has been deleted. Flush the corresponding semantic unit.
                foreignKeys.ForEach(r => dataSourceView.Relations.Remove(r.Object));
                dataSourceView.Tables.Remove(procedure);

                return true;
            }
            else
            {
                // The model's parameters and the database's parameters are projected to the same
                // comparable shape; the model side reads NativeType and the schema side
                // NativeDataType.
                var oldParameters = procedure.Parameters.Select(x => new ParameterComparer.Parameter { Name = x.Name, DataType = x.DataType, NativeType = x.NativeType }).ToList();
                // Despite its name, this holds true when both parameter lists match.
                var parametersChanged = ParameterComparer.AreSame(oldParameters, oldProcedure.Parameters.Select(x => new ParameterComparer.Parameter { Name = x.Name, DataType = x.DataType, NativeType = x.NativeDataType }).ToList());

                var proceduteParameters = parameters.ToArray();
                if (parametersChanged)
                {
                    // Only when the parameter lists match is the procedure executed, using the
                    // caller's parameter values, so its result columns can be compared with the
                    // stored columns; identical columns end the method with false and leave the
                    // model untouched.
                    var reader = GetData(userContextProvider, model, CreateProcedureBinding(generatorFactory, dataSourceView, dbSchemaName, dbTableName), proceduteParameters, default(GetDataBehavior));
                    var schemaColumns = reader.GetSchema().OfType<SchemaColumn>();
                    var schemaChanged = TablesDataSource.ColumnComparer.AreSame(
                        procedure.Columns.Select(x => new TablesDataSource.ColumnComparer.Column { Name = x.DbColumnName, DataType = x.Type }).ToList(),
                        schemaColumns.Select(x => new TablesDataSource.ColumnComparer.Column { Name = x.Name, DataType = x.DataType }).ToList());
                    if (schemaChanged)
                    {
                        return false;
                    }
                }

                // Existing relations go first so the view never holds relations that point at a
                // removed table.
                foreignKeys.ForEach(r => dataSourceView.Relations.Remove(r.Object));
                dataSourceView.Tables.Remove(procedure);

                using (var state = dataSourceView.ProcessConnectionStringTokens(userContextProvider))
                {
                    // The procedure is regenerated from the same database name and schema with the
                    // caller's parameter values.
                    var procedureDesciprion = new[] { new ProcedureDescription(dataSource.Name, dbTableName, dbSchemaName, proceduteParameters) };
                    var generator = generatorFactory.CreateDataSourceViewGenerator(dataSource, model.GetCommandTimeout(), procedureDesciprion);
                    dataSourceView = (RelationalDataSourceView) generator.GenerateUnits(dataSourceView, procedureDesciprion);

                    // Each saved relation is rebuilt by resolving its columns by name in the new
                    // view; relations whose tables or columns no longer exist come back as null
                    // and are dropped.
                    var relationsWithSchemaInfo = foreignKeys.Select(rd => BuildRelationDescription(dataSource.Name, dataSourceView, rd.Name, rd.Description, rd.SourceColumns, rd.DestinationColumns))
                        .Where(relationUnit => relationUnit != null)
                        .ToArray();
                    // A second generator pass is needed because the relation descriptions can only
                    // be resolved after the procedure table exists in the view.
                    if (relationsWithSchemaInfo.Any())
                    {
                        generator = generatorFactory.CreateDataSourceViewGenerator(dataSource, model.GetCommandTimeout(), relationsWithSchemaInfo);
                        dataSourceView = (RelationalDataSourceView)generator.GenerateUnits(dataSourceView, relationsWithSchemaInfo);
                    }

                    state.DataSourceView = dataSourceView;
                }

                model.DataSourceView = dataSourceView;
                procedure = dataSourceView.Tables.Find(dbTableName, dbSchemaName) as StoredProcedureTable;

                // A lookup that returns null after regeneration makes the method return false even
                // though the model already points at the new view.
                return procedure != null;
            }
        }

        /// <summary>
        /// Returns null when either side of the relation cannot be fully resolved, which signals
        /// the caller to drop the relation.
        /// </summary>
        static LogicalRelationDescription BuildRelationDescription(
            string dataSourceName, RelationalDataSourceView dataSourceView, string name, string description, IEnumerable<Column> sourceColumns, IEnumerable<Column> targetColumns)
        {
            var sourceColumns1 = ResolveColumns(dataSourceView, sourceColumns);
            var destinationColumns1 = ResolveColumns(dataSourceView, targetColumns);

            if (sourceColumns1 == null || destinationColumns1 == null)
                return null;

            return new LogicalRelationDescription(dataSourceName, "Sidewinder", sourceColumns1, destinationColumns1, name, description);
        }

        /// <summary>
        /// Maps columns from an older view onto the current one by table name, schema and column
        /// name. The first missing table or column yields null; an empty input yields an empty
        /// collection, not null.
        /// </summary>
        static Collection<Column> ResolveColumns(RelationalDataSourceView dataSourceView, IEnumerable<Column> oldColumns)
        {
            var columns = new Collection<Column>();
            foreach (var oldColumn in oldColumns)
            {
                var table = dataSourceView.Tables.Find(oldColumn.Table.DbTableName, oldColumn.Table.DbSchemaName);
                if (table == null)
                    return null;

                var column = table.Columns.Find(oldColumn.DbColumnName);
                if (column == null)
                    return null;

                columns.Add(column);
            }

            return columns;
        }

        /// <summary>
        /// The friendly name starts as the raw procedure name; the binding is built by the view's
        /// binding factory from schema and name.
        /// </summary>
        static ProcedureInfo Convert(IGeneratorFactory generatorFactory, DataSourceView dataSourceView, Procedure procedure)
        {
            if (procedure == null) throw new ArgumentNullException(nameof(procedure));

            var info = new ProcedureInfo
                       {
                           Binding = CreateProcedureBinding(generatorFactory, dataSourceView, procedure.Schema, procedure.Name),
                           FriendlyName = procedure.Name,
                           Type = TableType.StoredProcedure
                       };

            // A description listing the parameters is only produced when the procedure has
            // parameters; unsupported ones are wrapped in their own template.
            if (procedure.Parameters != null && procedure.Parameters.Any())
            {
                foreach (var item in procedure.Parameters.Select(Convert))
                {
                    info.Parameters.Add(item);
                }

                // Build parameter list info into description.
                info.Description = string.Format(SR.ProcedureDataSource_ProcedureParametersTemplate,
                    string.Join(", ", info.Parameters.Select(x => x.IsSupported ? x.Name :
                        string.Format(SR.ProcedureDataSource_NotSupportedProcedureParameterTemplate, x.Name)).ToArray()));
            }

            // A procedure with no parameters is never restricted; any unsupported parameter makes
            // it restricted.
            info.IsRestricted = info.Parameters.Any(p => !p.IsSupported);

            return info;
        }

        static ProcedureParameterInfo Convert(Parameter parameter)
        {
            return new ProcedureParameterInfo
                   {
                       Name = parameter.Name,
                       DataType = parameter.DataType,
                       HasDefault = parameter.HasDefault,
                       IsSupported = IsSupportedParameter(parameter)
                   };
        }

        /// <summary>
        /// A table binding is used for procedures because the binding only needs name and schema.
        /// </summary>
        static string CreateProcedureBinding(IGeneratorFactory generatorFactory, DataSourceView dsv, string schema, string name)
        {
            var factory = generatorFactory.CreateBindingFactory(dsv);
            return factory.CreateTableBinding(name, schema).Name;
        }

        /// <summary>
        /// A null filter returns every procedure the view's data source exposes for this user
        /// context.
        /// </summary>
        static IEnumerable<Procedure> GetSchema(IUserContextProvider userContextProvider, DataSourceView dataSourceView, SchemaFilter filter = null)
        {
            return dataSourceView.GetSchema(SchemaType.Procedure, filter, userContextProvider).OfType<Procedure>();
        }

        /// <summary>
        /// Equality covers name, CLR type and native type; hashing uses the name alone, which stays
        /// consistent because equal parameters always share a name.
        /// </summary>
        class ParameterComparer : IEqualityComparer<ParameterComparer.Parameter>
        {
            internal class Parameter
            {
                public string Name { get; set; }
                public Type DataType { get; set; }
                public string NativeType { get; set; }
            }

            /// <summary>
            /// Counts must match, then every distinct element of the first list must occur in the
            /// second. Intersect drops duplicates, so a list with a repeated entry never matches:
            /// [a, a] against [a, a] gives a count of 1 against 2 and returns false.
            /// </summary>
            internal static bool AreSame(ICollection<Parameter> collection1, ICollection<Parameter> collection2)
            {
                if (collection1.Count != collection2.Count)
                    return false;

                var count = collection1.Intersect(collection2, new ParameterComparer()).Count();
                return count == collection1.Count;
            }

            public bool Equals(Parameter x, Parameter y)
            {
                // Reference equality covers two nulls as well as the same instance.
                if (ReferenceEquals(x, y)) return true;
                if (x == null || y == null)
                    return false;

                return x.Name == y.Name && x.DataType == y.DataType && x.NativeType == y.NativeType;
            }

            public int GetHashCode(Parameter parameter)
            {
                if (parameter == null) return 0;
                return parameter.Name?.GetHashCode() ?? 0;
            }

        }

    }
}
