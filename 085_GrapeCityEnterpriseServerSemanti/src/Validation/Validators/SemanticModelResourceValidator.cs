/*
 * Checks a serialized semantic model stream and returns one ValidationResult. The stream is loaded
 * against its XML schema, and the checks run only if that produces a model. They run in a fixed
 * order: compilation, user context keys, CollapseInRoles settings, then live database checks of
 * stored procedures and tables. Each nested validator returns its own result, which is merged into
 * the shared one, and the run stops after the first merge that leaves fatal errors. The two
 * database validators share the outer resolver and binding factory, open a connection on a cloned
 * first data source with a resolved connection string, and match model bindings to database schema
 * by binding name.
 */
using GrapeCity.Enterprise.Server.Semantic.Core.Extensions;
using GrapeCity.Enterprise.Server.Semantic.Management.Resources;
using GrapeCity.DataModel.RelationalProvider;
using GrapeCity.DataModel.RelationalProvider.Data;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.RelationalProvider.Generation.DataSourceViewTools;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Data.Definition;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;
using GrapeCity.DataModel.SemanticModeling.Serialization;
using GrapeCity.DataModel.SemanticProvider.Compilation;
using GrapeCity.Enterprise.Server.Semantic.Core;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Server.Semantic.Validation.Servicing;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using Column = GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition.Column;
using Table = GrapeCity.DataModel.RelationalProvider.Definition.Table;
using Parameter = GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition.Parameter;

namespace GrapeCity.Enterprise.Server.Semantic.Validation.Validators
{
	/// <summary>
	/// Entry point that turns a model stream into one result; the nested validators are created
	/// anew on each Validate call.
	/// </summary>
	internal sealed class SemanticModelResourceValidator : IResourceValidator
	{
		#region Fields

		/// <summary>
		/// May be null; the nested validators then report user context functions as fatal and skip
		/// connection string conversion.
		/// </summary>
		private readonly IUserKeysResolver _userKeysResolver;
		/// <summary>
		/// Turns a database object name and schema into the binding name that serves as the lookup
		/// key on both the model side and the database side.
		/// </summary>
		private readonly IBindingFactory _bindingFactory;

		#endregion

		#region .ctor

		/// <summary>
		/// The binding factory falls back to RelationalDataSourceViewProvider, because both schema
		/// validators reject a null factory in their constructors.
		/// </summary>
		public SemanticModelResourceValidator( IServiceProvider site )
		{
			if ( site == null )
				throw new ArgumentNullException( "site" );

			_userKeysResolver = site.GetSvc<IUserKeysResolver>( );
			_bindingFactory = site.GetSvc<IBindingFactory>( ) ?? new RelationalDataSourceViewProvider( );
		}

		#endregion

		#region Methods

		/// <summary>
		/// Whether the checks run depends only on modelDef.Model being set, not on any errors
		/// collected while loading.
		/// </summary>
		public ValidationResult Validate( Stream stream )
		{
			SemanticModelDefinition modelDef;
			ValidationResult result = ValidateSemanticModelLoading( stream, out modelDef );

			if ( modelDef.Model != null )
			{
				// Order matters: the database validators come last, so a connection is opened only
				// when the in-memory checks leave no fatal error. For example, a model that fails
				// to compile becomes fatal, and the loop ends before any query runs.
				IEnumerable<ISemanticModelValidator> validators = new List<ISemanticModelValidator>
				{
					new ModelCompilingValidator( ),
					new UserContextFunctionsValidator( _userKeysResolver ),
					new CollapseInRolesValidator( ),
					new StoredProceduresSchemaValidator( _userKeysResolver, _bindingFactory ),
					new TablesSchemaValidator( _userKeysResolver, _bindingFactory ),
				};

				foreach ( var validator in validators )
				{
					result.MergeWith( validator.Validate( modelDef.Model ) );

					// The test comes after the merge, so the messages of the validator that caused
					// the fatal error are still included.
					if ( result.HasFatalErrors )
						break;
				}
			}
			else
			{
				// With no model to check, the result is marked fatal, even when loading added only
				// a SerializationException message, which by itself is not fatal.
				result.HasFatalErrors = true;
			}

			return result;
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Loads the model with schema validation and collects XML messages with their positions.
		/// modelDef is assigned before the try, so the caller can always read modelDef.Model. A
		/// SerializationException becomes a plain error. Any other exception, including the
		/// ArgumentOutOfRangeException the handler throws for an unknown severity, reaches the
		/// outer catch and marks the result fatal.
		/// </summary>
		private static ValidationResult ValidateSemanticModelLoading( Stream modelStream, out SemanticModelDefinition modelDef )
		{
			ValidationResult result = new ValidationResult( );

			modelDef = new SemanticModelDefinition( );

			try
			{
				var settings = new LancerXmlReaderSettings
				{
					ValidationType = ValidationType.Schema,
					ValidationEventHandler = ( sender, args ) =>
					{
						// The cast gives null when the sender exposes no line information; it is
						// passed on unchanged.
						IXmlLineInfo lineInfo = sender as IXmlLineInfo;

						switch ( args.Severity )
						{
							case XmlSeverityType.Warning:
								// Only the traced text carries the prefix; the stored message is
								// the plain text with its position.
								Trace.TraceWarning( Diagnostics.FormatMessage( lineInfo, string.Format( "Validation Warning: {0}", args.Message ) ) );
								result.Warnings.Add( Diagnostics.FormatMessage( lineInfo, args.Message ) );
								break;

							case XmlSeverityType.Error:
								Trace.TraceError( Diagnostics.FormatMessage( lineInfo, string.Format( "Validation Error: {0}", args.Message ) ) );
								result.Errors.Add( Diagnostics.FormatMessage( lineInfo, args.Message ) );
								break;

							default:
								throw new ArgumentOutOfRangeException( "args", args.Severity, "Specified XmlSeveretyType is not supported." );
						}
					},
				};

				try
				{
					modelDef.Load( modelStream, settings );
				}
				catch ( SerializationException e )
				{
					result.Errors.Add( e.Message );
					return result;
				}
			}
			catch ( Exception e )
			{
				Trace.TraceError( "Validation Error: {0}", e.ToString( ) );

				result.HasFatalErrors = true;
				result.Errors.Add( e.Message );
			}

			return result;
		}

		/// <summary>
		/// Reports a failed open as a non-fatal error built from the exception message and returns
		/// false, so callers can stop without throwing. It never sets HasFatalErrors.
		/// </summary>
		private static bool OpenDbConnectionSafe( IDbConnection connection, ValidationResult result )
		{
			try
			{
				connection.Open( );
			}
			catch ( Exception e )
			{
				result.Errors.Add( string.Format( SR.ModelInvalidConnectionString_WithException, e.Message ) );
				return false;
			}

			return true;
		}

		#endregion

		#region ModelCompilingValidator class

		/// <summary>
		/// Compiles the model with its own RelationalDataSourceViewProvider, not the injected
		/// binding factory. Any unsuccessful compilation is fatal, whatever the levels of its
		/// items, while the items of a successful compilation are not examined.
		/// </summary>
		internal class ModelCompilingValidator : ISemanticModelValidator
		{
			#region Methods

			public ValidationResult Validate( SemanticModel model )
			{
				if ( model == null )
					throw new ArgumentNullException( "model" );

				ValidationResult result = new ValidationResult( );
				try
				{
					var provider = new RelationalDataSourceViewProvider( );
					CompilationResult compilationResult = provider.Compile( model );

					if ( !compilationResult.IsSuccessful )
					{
						result.HasFatalErrors = true;
						foreach ( Error error in compilationResult.Errors )
						{
							string message = string.Format( SR.ModelValidator_CompilationErrorFormat, error.Level, error.Message );
							// Warning-level items go to Warnings, and every other level goes to
							// Errors, so a failed compilation that lists only warnings is still
							// fatal.
							switch ( error.Level )
							{
								case ErrorLevel.Warning:
									Trace.TraceWarning( "Validation Error: {0}", message );
									result.Warnings.Add( message );
									break;
								default:
									Trace.TraceError( "Validation Error: {0}", message );
									result.Errors.Add( message );
									break;
							}
						}
					}
				}
				catch (Exception e)
				{
					// Unlike the loader, this stores the full exception text, stack trace
					// included.
					Trace.TraceError("Validation Error: {0}", e.ToString());

					result.HasFatalErrors = true;
					result.Errors.Add( e.ToString( ) );
				}

				return result;
			}

			#endregion
		}

		#endregion

		#region UserContextFunctionsValidator class

		/// <summary>
		/// Checks the keys passed to GetUserValue and GetUserValues inside entity default security
		/// filters against the keys the resolver knows.
		/// </summary>
		internal class UserContextFunctionsValidator : ISemanticModelValidator
		{
			#region Fields

			private readonly IUserKeysResolver _userKeysResolver;

			#endregion

			#region .ctor

			public UserContextFunctionsValidator( IUserKeysResolver userKeysResolver )
			{
				_userKeysResolver = userKeysResolver;
			}

			#endregion

			#region Methods

			public ValidationResult Validate( SemanticModel model )
			{
				ValidationResult result = new ValidationResult();
				var invalidKeys = new List<string>( );

				// Any such function is fatal when there is no resolver or it is empty; the break
				// leaves the loop, so that message is added only once.
				foreach ( FunctionNode function in GetUserContextFunctions(model) )
				{
					if ( _userKeysResolver == null || _userKeysResolver.IsEmpty )
					{
						result.HasFatalErrors = true;
						result.Errors.Add( SR.ModelValidator_NoUserContext );
						break;
					}

					// Only literal arguments are checked; a key computed by any other node passes
					// unchecked.
					foreach ( var argument in function.Arguments.Select( argument => argument.Node ).OfType<LiteralNode>( ) )
					{
						string key = argument.Value as string;

						// This break leaves only the argument loop, so the remaining functions are
						// still examined.
						if ( string.IsNullOrEmpty( key ) )
						{
							result.HasFatalErrors = true;
							result.Errors.Add( SR.ModelValidator_InvalidUserContextFunctions );
							break;
						}

						// Example: with resolver keys Region and Dept, GetUserValue("Region")
						// passes and GetUserValue("Team") adds Team to invalidKeys.
						if ( !_userKeysResolver.Contains( key ) )
							invalidKeys.Add( key );
					}
				}

				// All unknown keys go into one fatal message, each quoted and comma-separated, for
				// example 'Team', 'Site'. A key that is used twice is listed twice.
				if ( invalidKeys.Count > 0 )
				{
					result.HasFatalErrors = true;
					result.Errors.Add( string.Format( SR.ModelValidator_InvalidKeysInUserContextFunctions, string.Join( ", ", invalidKeys.Select( x => "'" + x + "'" ).ToArray( ) ) ) );
				}

				return result;
			}

			/// <summary>
			/// Flattens the function trees of every security filter expression and keeps functions
			/// by exact, case-sensitive name.
			/// </summary>
			private static IEnumerable<FunctionNode> GetUserContextFunctions( SemanticModel model )
			{
				return GetExpressions( model )
					.SelectMany( expression => GetFunctions( expression ), ( expression, function ) => new { expression, function } )
					.Select( a => new { a.function, name = a.function.FunctionName } )
					.Where( a => a.name == "GetUserValue" || a.name == "GetUserValues" )
					.Select( a => a.function );
			}

			/// <summary>
			/// Collects each distinct default security filter expression. An entity with no filter,
			/// attribute or expression is skipped, and List.Contains drops repeats by equality.
			/// </summary>
			private static IEnumerable<Expression> GetExpressions( SemanticModel model )
			{
				var result = new List<Expression>();

				foreach ( var entity in model.Entities )
				{
					if ( entity.DefaultSecurityFilter == null )
						continue;

					var attribute = entity.DefaultSecurityFilter.Attribute;
					if ( attribute == null )
						continue;

					if ( attribute.Expression == null )
						continue;

					if ( !result.Contains( attribute.Expression ) )
						result.Add( attribute.Expression );
				}

				return result;
			}

			/// <summary>
			/// Walks lazily and depth first, yielding a function before the functions in its
			/// arguments. The walk goes on only through function nodes, so a function under any
			/// other kind of node is not reached.
			/// </summary>
			private static IEnumerable<FunctionNode> GetFunctions( Expression expression )
			{
				var function = expression.Node as FunctionNode;
				if ( function != null )
				{
					yield return function;

					foreach ( var argument in function.Arguments )
					{
						foreach ( var argumentFunction in GetFunctions( argument ) )
						{
							yield return argumentFunction;
						}
					}
				}
			}
			#endregion
		}

		#endregion

		#region CollapseInRolesValidator class

		/// <summary>
		/// Reports CollapseInRoles problems on table-bound entities as warnings; only an exception
		/// makes the result fatal.
		/// </summary>
		internal class CollapseInRolesValidator : ISemanticModelValidator
		{
			#region Methods
			public ValidationResult Validate( SemanticModel model )
			{
				ValidationResult result = new ValidationResult();

				try
				{
					// If the data source view is of another type, the cast throws, and the catch
					// turns that into a fatal error.
					var dataSourceView = (RelationalDataSourceView)model.DataSourceView;

					foreach ( var entity in model.Entities.Where( x => x.Binding != null && x.Binding.Type == BindingType.Table && IsCollapsed( x ) ) )
					{
						// Aggregate attributes on a collapsed entity add a warning, and checking
						// goes on.
						if ( entity.DefaultAggregateAttributes.Count > 0 )
						{
							var message = String.Format( SR.ModelValidator_CollapsedEntityWithAggregateAttributes, entity.Name );
							result.Warnings.Add( message );
						}

						// These are the attributes not used as default aggregates; Except compares
						// by equality and also drops duplicates.
						var nonAggregateAttributes = entity.Attributes.Except( entity.DefaultAggregateAttributes.Select( x => x.Attribute ) );

						// An attribute that is unbound or not bound to a column warns and skips
						// the foreign key step, since there is no column to look up.
						if ( nonAggregateAttributes.Any( x => x.Binding == null || ( x.Binding.Type != BindingType.Column ) ) )
						{
							var message = String.Format( SR.ModelValidator_CollapsedEntityWithAttributes, entity.Name );
							result.Warnings.Add( message );
							continue;
						}

						var table = dataSourceView.Tables.Find( entity.Binding.Name );

						var columns = nonAggregateAttributes.Select( x => table.Columns.Find( x.Binding.Name ) );

						// Every remaining column must belong to a foreign key constraint; a single
						// column outside all of them adds the same warning.
						if ( columns.Any( column => !IsForeignKey( table, column ) ) )
						{
							var message = String.Format( SR.ModelValidator_CollapsedEntityWithAttributes, entity.Name );
							result.Warnings.Add( message );
						}
					}
				}
				catch ( Exception e )
				{
					Trace.TraceError( "Validation Error: {0}", e.ToString( ) );

					result.HasFatalErrors = true;
					result.Errors.Add( e.ToString( ) );
				}

				return result;
			}

			/// <summary>
			/// Counts only foreign key constraints that have a UniqueConstraint; Contains matches
			/// the column object by equality.
			/// </summary>
			static bool IsForeignKey( Table table, GrapeCity.DataModel.RelationalProvider.Definition.Column column )
			{
				return table.ForeignKeyConstraints.Where( x => x.UniqueConstraint != null )
							.Any( x => x.Columns.Contains( column ) );
			}

			/// <summary>
			/// A bool value is used as it is, and a string counts only when it equals true ignoring
			/// case ("TRUE" gives true, "yes" gives false). Any other value, or a missing property,
			/// means not collapsed.
			/// </summary>
			static bool IsCollapsed( Entity entity )
			{
				var collapsedProperty = entity.CustomProperties.Find( "CollapseInRoles" );

				if ( collapsedProperty == null )
					return false;
				if ( collapsedProperty.Value is bool )
					return (bool)collapsedProperty.Value;
				if ( collapsedProperty.Value is string )
					return String.Compare( (string)collapsedProperty.Value, "true", StringComparison.OrdinalIgnoreCase ) == 0;

				return false;
			}

			#endregion
		}

		#endregion

		#region StoredProceduresSchemaValidator class

		/// <summary>
		/// Checks each stored procedure table against the live database: first its parameters,
		/// then, only while no fatal error exists, the columns it returns when executed.
		/// </summary>
		internal class StoredProceduresSchemaValidator : ISemanticModelValidator
		{
			#region Fields

			private readonly IUserKeysResolver _userKeysResolver;
			private readonly IBindingFactory _bindingProvider;

			#endregion

			#region .ctor

			public StoredProceduresSchemaValidator( IUserKeysResolver userKeysResolver, IBindingFactory bindingFactory )
			{
				if ( bindingFactory == null )
					throw new ArgumentNullException( "bindingFactory" );

				_userKeysResolver = userKeysResolver;
				_bindingProvider = bindingFactory;
			}
			#endregion

			#region Methods

			public ValidationResult Validate( SemanticModel model )
			{
				if ( model == null )
					throw new ArgumentNullException( "model" );

				ValidationResult result = new ValidationResult( );
				var dataView = (RelationalDataSourceView)model.DataSourceView;

				var procedures = dataView.Tables.OfType<StoredProcedureTable>( ).ToList( );

				if ( procedures.Count == 0 )
					return result;

				// Works on the object returned by Clone, so the connection string can be replaced
				// by the resolved one. The finally block puts the original string back on it
				// whether or not the check throws.
				RelationalDataSource dataSource = ( (RelationalDataSource)model.DataSourceView.DataSources.First( ) ).Clone( );
				string originalConnectionString = dataSource.ConnectionString;

				try
				{
					if ( _userKeysResolver != null )
					{
						dataSource.ConnectionString = _userKeysResolver.ConvertConnectionString( originalConnectionString );
					}

					using ( IDbConnection dbConnection = dataSource.CreateConnection( ) )
					{
						if ( !SemanticModelResourceValidator.OpenDbConnectionSafe( dbConnection, result ) )
							return result;

						// Keys database procedures with the same binding factory used for the
						// model's procedures, so both sides match by one name. ToDictionary throws
						// if two database objects produce the same key.
						IDictionary<string, Procedure> schemaObjects = dbConnection.GetDataSourceSchema( SchemaType.View | SchemaType.Procedure )
																			.OfType<Procedure>( )
																			.ToDictionary( x => _bindingProvider.CreateTableBinding( x.Name, x.Schema ).Name );

						foreach ( var procedure in procedures )
						{
							var binding = _bindingProvider.CreateTableBinding( procedure.DbTableName, procedure.DbSchemaName ).Name;

							if ( !schemaObjects.ContainsKey( binding ) )
							{
								result.Errors.Add( string.Format( SR.DataSourceViewResourceValidator_ProcedureNotFound, binding ) );
								continue;
							}

							Procedure schemaProc = schemaObjects[binding];
							ValidateProcedureParameters( result, binding, schemaProc.Parameters, procedure.Parameters );
							// The result is shared across procedures, so once one procedure sets a
							// fatal error, every later procedure also skips the column step.
							if ( result.HasFatalErrors )
							{
								//in case of parameters errors do not execute procedure to get columns and validate it
								continue;
							}

							// Parameter values are resolved first, because they are passed to the
							// procedure when it is run to read its column schema.
							ValidateProcedureColumns( result, binding, GetColumnsSchema( model, procedure, ResolveProcedureParameterValues( model, procedure ) ), procedure.Columns );
						}
					}
				}
				finally
				{
					dataSource.ConnectionString = originalConnectionString;
				}

				return result;
			}

			static void ValidateProcedureParameters( ValidationResult result, string binding, IEnumerable<Parameter> schemaParameters, IEnumerable<FunctionParameter> procedureParameters )
			{
				var missedExistingParameters = schemaParameters.Select( p => p.Name ).Where( name => procedureParameters.All( x => x.Name != name ) ).ToArray();
				if ( missedExistingParameters.Length > 0 )
				{
					result.Errors.Add( string.Format( SR.DataSourceViewResourceValidator_ProcedureParameterMissing, binding, string.Join( ", ", missedExistingParameters ) ) );
					result.HasFatalErrors = true;
				}

				foreach ( var parameter in procedureParameters )
				{
					Parameter schemaParameter = schemaParameters.FirstOrDefault( x => x.Name == parameter.Name );

					if ( schemaParameter == null )
					{
						result.Errors.Add( string.Format( SR.DataSourceViewResourceValidator_ProcedureParameterNotFound, binding, parameter.Name ) );
					}
					else if ( schemaParameter.DataType != parameter.DataType )
					{
						result.Errors.Add( string.Format( SR.DataSourceViewResourceValidator_ProcedureParameterTypeNotMatched, binding, parameter.Name ) );
						result.HasFatalErrors = true;
					}
				}
			}

			/// <summary>
			/// Compares the executed procedure's columns with the model's by database column name.
			/// Missing, extra and mismatched columns are all non-fatal errors, and types must be
			/// exactly equal.
			/// </summary>
			static void ValidateProcedureColumns( ValidationResult result, string binding, IEnumerable<Column> columnsSchema, IEnumerable<GrapeCity.DataModel.RelationalProvider.Definition.Column> procedureColumns )
			{
				var missedExistingColumns = columnsSchema.Select( p => p.Name ).Where( name => procedureColumns.All( x => x.DbColumnName != name ) ).ToArray();
				if ( missedExistingColumns.Length > 0 )
				{
					result.Errors.Add( string.Format( SR.DataSourceViewResourceValidator_ProcedureColumnMissing, binding, string.Join( ", ", missedExistingColumns ) ) );
				}

				foreach ( var column in procedureColumns )
				{
					Column schemaColumn = columnsSchema.FirstOrDefault( x => x.Name == column.DbColumnName );

					if ( schemaColumn == null )
					{
						result.Errors.Add( string.Format( SR.DataSourceViewResourceValidator_ProcedureColumnNotFound, binding, column.DbColumnName ) );
						continue;
					}

					if ( schemaColumn.DataType != column.Type )
					{
						result.Errors.Add( string.Format( SR.DataSourceViewResourceValidator_ProcedureColumnTypeNotMatched, binding, column.DbColumnName ) );
					}
				}
			}

			/// <summary>
			/// Finds the entity bound to this procedure's binding name and turns its parameters
			/// into name/value pairs; no entity, or no parameters, gives an empty array. Each value
			/// is Value, or DefaultValue when Value is null, passed to ConvertUserExpression, with
			/// DefaultValue as the fallback given to IfNotNull. The Select is lazy, so the
			/// conversion happens when the procedure runs.
			/// </summary>
			IEnumerable<ProcedureParameterDescription> ResolveProcedureParameterValues( SemanticModel model, StoredProcedureTable table )
			{
				string binding = _bindingProvider.CreateTableBinding( table.DbTableName, table.DbSchemaName).Name;
				Entity entity = model.Entities.FirstOrDefault( x => x.Binding != null && x.Binding.Name == binding );

				if ( entity == null || entity.Parameters.Count == 0 )
					return new ProcedureParameterDescription[ 0 ];

				return entity.Parameters.Select( x => new ProcedureParameterDescription( x.Name, 
					_userKeysResolver.IfNotNull( resolver => resolver.ConvertUserExpression( x.Value ?? x.DefaultValue ) , x.DefaultValue ) ) );
			}

			/// <summary>
			/// Executes the procedure through the data source view with the model's command
			/// timeout, not through the connection opened in Validate, and keeps only the Column
			/// items of the returned schema.
			/// </summary>
			static IEnumerable<Column> GetColumnsSchema( SemanticModel model, StoredProcedureTable table, IEnumerable<ProcedureParameterDescription> parameters )
			{
				var dataSource = model.DataSourceView.DataSources.First( );
				var dataSourceView = (RelationalDataSourceView)model.DataSourceView;
				var procDescription = new ProcedureDescription( dataSource.Name, table.DbTableName, table.DbSchemaName, parameters );
				return procDescription.GetData( dataSourceView, GetDataBehavior.Execute, model.GetCommandTimeout( ) ).GetSchema( ).OfType<Column>( );
			}

			#endregion
		}

		#endregion

		#region TablesSchemaValidator class

		/// <summary>
		/// Checks the tables in the data source view against the database table schema; logical
		/// tables and stored procedure tables are skipped here.
		/// </summary>
		internal class TablesSchemaValidator : ISemanticModelValidator
		{
			#region Fields

			private readonly IUserKeysResolver _userKeysResolver;
			private readonly IBindingFactory _bindingProvider;

			#endregion

			#region .ctor

			public TablesSchemaValidator( IUserKeysResolver userKeysResolver, IBindingFactory bindingFactory )
			{
				if ( bindingFactory == null )
					throw new ArgumentNullException( "bindingFactory" );

				_userKeysResolver = userKeysResolver;
				_bindingProvider = bindingFactory;
			}

			#endregion

			#region Methods

			public ValidationResult Validate( SemanticModel model )
			{
				if ( model == null )
					throw new ArgumentNullException( "model" );

				ValidationResult result = new ValidationResult( );
				var dataView = (RelationalDataSourceView)model.DataSourceView;
				var tables = dataView.Tables.OfType<Table>( ).ToList( );

				if ( tables.Count == 0 )
					return result;

				RelationalDataSource dataSource = ( (RelationalDataSource)model.DataSourceView.DataSources.First( ) ).Clone( );
				string originalConnectionString = dataSource.ConnectionString;

				try
				{
					if ( _userKeysResolver != null )
					{
						dataSource.ConnectionString = _userKeysResolver.ConvertConnectionString( originalConnectionString );
					}

					using ( IDbConnection dbConnection = dataSource.CreateConnection( ) )
					{
						if ( !SemanticModelResourceValidator.OpenDbConnectionSafe( dbConnection, result ) )
							return result;

						// Keys are built with the same binding factory as the model side;
						// ToDictionary throws if two database tables produce one name.
						IDictionary<string, TableItem> schemaTables = dbConnection.GetDataSourceSchema( SchemaType.Table )
																			.OfType<TableItem>( )
																			.ToDictionary( x => _bindingProvider.CreateTableBinding( x.Name, x.Schema ).Name );

						foreach ( var table in tables )
						{
							if ( table is LogicalTable || table is StoredProcedureTable )
								continue;

							var binding = _bindingProvider.CreateTableBinding( table.DbTableName, table.DbSchemaName).Name;

							// A missing table is a plain error, and its columns are not checked.
							if ( !schemaTables.ContainsKey( binding ) )
							{
								result.Errors.Add( string.Format( SR.DataSourceViewResourceValidator_TableNotFound, binding ) );
								continue;
							}

							if ( result.HasFatalErrors )
							{
								continue;
							}

							ValidateTableColumns( result, binding, schemaTables[binding].Columns, table.Columns );
						}
					}
				}
				finally
				{
					dataSource.ConnectionString = originalConnectionString;
				}
				
				return result;
			}

			/// <summary>
			/// Skips logical columns. A missing column is an error, and a type passes when it
			/// equals the database type or IsCastableTo accepts it. No outcome here is fatal.
			/// </summary>
			static void ValidateTableColumns( ValidationResult result, string binding, IEnumerable<Column> columnsSchema, IEnumerable<GrapeCity.DataModel.RelationalProvider.Definition.Column> tableColumns )
			{
				foreach ( var column in tableColumns )
				{
					if ( column is LogicalColumn )
						continue;

					Column schemaColumn = columnsSchema.FirstOrDefault( x => x.Name == column.DbColumnName );

					if ( schemaColumn == null )
					{
						result.Errors.Add( string.Format( SR.DataSourceViewResourceValidator_TableColumnNotFound, binding, column.DbColumnName ) );
						continue;
					}
					
					var columnType = column.Type;

					if ( schemaColumn.DataType != columnType  && !TypeExtensions.IsCastableTo( columnType, schemaColumn.DataType ) )
					{
						result.Errors.Add( string.Format( SR.DataSourceViewResourceValidator_TableColumnTypeNotMatched, binding, column.DbColumnName ) );
					}
				}
			}

			#endregion
		}

		#endregion
	}
}
