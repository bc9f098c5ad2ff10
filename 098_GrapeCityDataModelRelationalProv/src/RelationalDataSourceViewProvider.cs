using System;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using GrapeCity.DataModel.RelationalProvider.Generation;
using GrapeCity.DataModel.RelationalProvider.Querying;
using GrapeCity.DataModel.RelationalProvider.Serialization;
using GrapeCity.DataModel.SemanticModeling.Serialization;
using GrapeCity.DataModel.RelationalProvider.Definition;
using IServiceProvider = GrapeCity.DataModel.SemanticModeling.Extensibility.IServiceProvider;

namespace GrapeCity.DataModel.RelationalProvider
{
	/// <summary>
	/// Represents a facility which provides a set of methods that supports building of data model.
	/// </summary>
	public class RelationalDataSourceViewProvider : IDataSourceViewProvider, IDbProviderFactory, IBindingFactory, GrapeCity.DataModel.SemanticProvider.Extensibility.ISemanticModelCompiler
    {
        /// <summary>
        /// When null, every call to CreateDataSourceViewGenerator builds a new generator; when
        /// injected, the same instance is returned each time, so tools added by callers accumulate
        /// on it.
        /// </summary>
        private readonly RelationalDataSourceViewGenerator? _relationalDataSourceViewGenerator;
        private readonly RelationalDataSourceViewReaderWriter _readerWriter;
        /// <summary>
        /// Initializes a new instance of RelationalDataSourceViewProvider class.
        /// </summary>
        public RelationalDataSourceViewProvider() : this(null)
        {
        }

        internal RelationalDataSourceViewProvider(RelationalDataSourceViewGenerator? relationalDataSourceViewGenerator)
        {
            _relationalDataSourceViewGenerator = relationalDataSourceViewGenerator;
            // A single reader/writer instance serves as both reader and writer for this provider.
            _readerWriter = new RelationalDataSourceViewReaderWriter();
        }
        /// <summary>
        /// Creates a reader which enables to read a data source view from an XML-file.
        /// </summary>
        /// <returns>An instance of the <see cref="IDataSourceViewReader"/> class, which represents a reader of data source view.</returns>
        /// <seealso cref="IDataSourceViewReader">IDataSourceViewReader Interface</seealso>
        public IDataSourceViewReader CreateReader()
        {
            return _readerWriter;
        }
        /// <summary>
        /// Creates a writer which enables to write a data source view into the XML-file.
        /// </summary>
        /// <returns>An instance of the <see cref="IDataSourceViewWriter"/> class, which represents a writer of data source view.</returns>
        /// <seealso cref="IDataSourceViewWriter">IDataSourceViewWriter Interface</seealso>
        public IDataSourceViewWriter CreateWriter()
        {
            return _readerWriter;
        }
		/// <summary>
		/// Creates a generator which enables to generate a semantic model.
		/// </summary>
		/// <param name="provider">The name of a provider for a particular data source view.</param>
		/// <returns>An instance of the <see cref="IDataSourceViewGenerator"/> class, which represents a generator of a data source view.</returns>
		public IDataSourceViewGenerator CreateDataSourceViewGenerator(string? provider)
        {
            // The provider argument is ignored; a relational generator is always returned.
            return _relationalDataSourceViewGenerator ?? new RelationalDataSourceViewGenerator();
        }
		/// <summary>
		/// Creates a generator which enables to generate a semantic model.
		/// </summary>
		/// <returns>An instance of the <see cref="ISemanticModelGenerator"/> class, which represents a generator of a semantic model.</returns>
		public ISemanticModelGenerator CreateSemanticModelGenerator()
        {
            return new RelationalSemanticModelGenerator();
        }

		/// <summary>
		/// Creates a compiler which enables to compile a semantic model or some part of it.
		/// </summary>
		/// <returns>An instance of the <see cref="GrapeCity.DataModel.SemanticProvider.Compilation.CompilationResult"/> class, which represents a result of the compilation.</returns>
		public GrapeCity.DataModel.SemanticProvider.Compilation.CompilationResult Compile(SemanticModel semanticModel)
		{
			// A fresh generator is used for each compilation, so compilation shares no tool state.
			var generator = new RelationalSemanticModelGenerator();
			return generator.Compile(semanticModel);
		}

		/// <summary>
		/// Generates the binding which represents a communication between modeling unit and some data source's entity.
		/// </summary>
		/// <param name="unit">An object which represents a modeling unit from the data model.</param>
		/// <param name="parameters">The list of additional parameters and options for binding creation.</param>
		/// <returns>An instance of the <see cref="Binding"/> class, which represents a binding of modeling arifact with the data source objects.</returns>
		public Binding CreateBinding(object unit, params object[] parameters)
        {
            // The unit is tested as Table first, then Column, then Relation; a type other than
            // these three yields null.
            var table = unit as Table;
            var column = unit as Column;
            var relation = unit as Relation;
            if (table != null)
            {
                return CreateTableBinding(table.DbTableName, table.DbSchemaName);
            }

            if (column != null)
            {
                return CreateColumnBinding(column.DbColumnName);
            }
            if (relation != null)
            {
                // Relation bindings need a RelationEnd as the first extra parameter; any further
                // parameters are ignored.
                if (parameters.Length < 1)
                {
                    throw new ArgumentException("At least one parameter should be provided.", nameof(parameters));
                }
                if (!(parameters[0] is RelationEnd))
                {
                    throw new ArgumentException("Expected a parameter of the type '" + typeof(RelationEnd) + "'.", nameof(parameters));
                }
                return CreateRelationBinding(relation.Name, (RelationEnd)parameters[0]);
            }
            return null;
        }

        /// <summary>
        /// Generates binding on table.
        /// </summary>
        /// <param name="name">Name of table</param>
        /// <param name="schema">Name of schema of table</param>
        /// <returns>Pointer for table view</returns>
        public Binding CreateTableBinding(string name, string? schema)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException(nameof(name));
            }
            // A null schema becomes empty, so the binding name still has two parts.
            if (schema == null)
                schema = string.Empty;
            // The schema and table name are joined with '_' and escaped, so names that themselves
            // contain '_' stay distinct from the separator.
            return new TableBinding(SerializationExtensions.JoinEscaped(new[] { schema, name }, '_'));
        }

        /// <summary>
        /// Generates binding on column
        /// </summary>
        /// <param name="name">Name of column</param>
        /// <returns>Pointer for column view</returns>
        public Binding CreateColumnBinding(string name)
        {
            return new ColumnBinding(name);
        }

        /// <summary>
        /// Generates binding on relation.
        /// </summary>
        /// <param name="name">name of relation</param>
        /// <param name="relationEnd">RelationEnd</param>
        public Binding CreateRelationBinding(string name, RelationEnd relationEnd)
        {
            return new RelationBinding(name, relationEnd);
        }
        /// <summary>
        /// Creates connection to DataSource
        /// </summary>
        /// <param name="dataSourceView">DataSourceView</param>
        /// <returns>A connection to the first data source of the view.</returns>
        public IDbConnection CreateConnection(DataSourceView dataSourceView)
        {
            // Only the first data source is used; a view with no data sources makes this throw an
            // index exception.
            return dataSourceView.DataSources[0].CreateConnection();
        }

        /// <summary>
        /// Creates command builder
        /// </summary>
        /// <param name="serviceProvider">A service provider</param>
        /// <param name="dataSourceView">DataSourceView</param>
        /// <returns>A command builder for the first data source of the view.</returns>
        public IDbCommandBuilder CreateCommandBuilder(IServiceProvider serviceProvider, DataSourceView dataSourceView)
        {
            var factory = DataProviderRegistry.GetFactory(dataSourceView.DataSources[0].Provider);
            var builder = new SqlCommandBuilder(dataSourceView, factory, serviceProvider);

            // When no generator was injected, the timeout is null.
            builder.CommandTimeout = _relationalDataSourceViewGenerator?.CommandTimeout;

            return builder;
        }
    }
}
