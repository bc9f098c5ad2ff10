/*
 * Loads a semantic model, prepares it and opens a provider connection underneath it. Open resolves
 * the model through a chain of resolvers unless one was passed in, lets the resolver update each
 * data source, takes the provider factory from the model definition, optionally compiles the
 * model, and then opens the underlying connection. The model definition, underlying connection and
 * provider factory are exposed through internal properties that throw until a model definition is
 * present. Close and Dispose clear that state along with the resolver, so a resolver has to be
 * assigned again before reopening.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Data.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.SemanticModeling.Serialization;
using GrapeCity.DataModel.SemanticProvider.Compilation;
using GrapeCity.DataModel.SemanticProvider.Extensibility;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Data
{
    public sealed class SemanticConnection : IDbConnection
    {
        #region Private Fields

        private const int Timeout = 10000; 
        /// <summary>
        /// Null until Open loads a model, unless the definition-taking constructor supplies it; the
        /// internal properties use it as their opened check.
        /// </summary>
        private SemanticModelDefinition _modelDefinition;
        private IDbConnection _underlyingConnection;
        private IDbProviderFactory _dbProviderFactory;

        #endregion

        #region Constructors

        public SemanticConnection()
            : this( null )
        {
        }

        public SemanticConnection(string connectionString)
            : this(connectionString, new UriResolver())
        {
        }

        /// <summary>
        /// Only the resolver is validated; a null connection string is accepted and only matters
        /// when a resolver receives it during Open.
        /// </summary>
        public SemanticConnection( string connectionString, ISemanticModelResolver resolver )
        {
            if( resolver == null )
            {
                throw new ArgumentNullException( nameof( resolver ) );
            }

            this.State = ConnectionState.Closed;
            this.ConnectionString = connectionString;
            this.SemanticModelResolver = resolver;
            this.ValidateModel = true;
        }

        /// <summary>
        /// With a definition supplied, Open skips resolving and uses it directly; the connection
        /// string is stored but not used for loading.
        /// </summary>
        public SemanticConnection( string connectionString, SemanticModelDefinition modelDefinition )
            : this(connectionString, new UriResolver())
        {
            if( modelDefinition == null )
            {
                throw new ArgumentNullException( nameof( modelDefinition ) );
            }

            this._modelDefinition = modelDefinition;
        }

        #endregion

        #region Actual Properties

        internal SemanticModelDefinition ModelDefinition
        {
            get
            {
                if( this._modelDefinition == null )
                {
                    throw new InvalidOperationException( "The connection is not opened." );
                }
                return this._modelDefinition;
            }
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// Uses the same check as ModelDefinition, so with a pre-supplied definition this returns
        /// null before Open creates the underlying connection.
        /// </summary>
        internal IDbConnection UnderlyingConnection
        {
            get
            {
                if( this._modelDefinition == null )
                {
                    throw new InvalidOperationException( "The connection is not opened." );
                }
                return this._underlyingConnection;
            }
        }

        internal IDbProviderFactory DbProviderFactory
        {
            get
            {
                if( this._modelDefinition == null )
                {
                    throw new InvalidOperationException( "The connection is not opened." );
                }
                return this._dbProviderFactory;
            }
        }

        #endregion

        #region Public Properties

        public ISemanticModelResolver SemanticModelResolver { get; set; }

        public string ConnectionString { get; set; }

        public int ConnectionTimeout
        {
            get { return Timeout; }
        }

        public ConnectionState State { get; private set; }

        public string DataSource { get; private set; }

        public bool ValidateModel { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// The resolver check sits outside the try, so it surfaces as this exact SemanticException
        /// rather than being wrapped.
        /// </summary>
        public void Open()
        {
            if( this.SemanticModelResolver == null )
            {
                throw new SemanticException( "The semantic model resolver was not properly configured." );
            }

            try
            {
                if( this._modelDefinition == null )
                {
                    this.LoadModel();
                }

                // Each custom property is copied into a new object, so a resolver that reassigns
                // Name, Value or the other members on the context does not change the model's own
                // properties.
                var ctx = new SemanticModelResolverContext
                {
                    ModelProperties = _modelDefinition.Model.CustomProperties.Select( x => Copy( x ) ).ToArray()
                };

                // Data sources are updated before compilation and before the underlying connection
                // is created from the data source view, so both see the resolver's changes.
                foreach( var item in this._modelDefinition.Model.DataSourceView.DataSources )
                {
                    this.SemanticModelResolver.UpdateDataSource( item, ctx );
                }

                this._dbProviderFactory = this.ModelDefinition.DataSourceViewProvider;
                if( this._dbProviderFactory == null )
                {
                    throw new SemanticException( "The specified data source view provider doesn't support query execution." );
                }

                if( this.ValidateModel )
                {
                    var result = SemanticModelCompiler.DefaultInstance.Compile( this._modelDefinition.Model );
                    if( !result.IsSuccessful )
                    {
                        throw new SemanticException( "The compilation of the model raises errors. Incorrect semantic model.", result.Errors );
                    }
                }

                this.DataSource = this._modelDefinition.Model.DataSourceView.Name;

                // State becomes Open only after the underlying connection opens, so any failure
                // above leaves it Closed.
                this._underlyingConnection = this.DbProviderFactory.CreateConnection( this.ModelDefinition.Model.DataSourceView );
                this._underlyingConnection.Open();

                this.State = ConnectionState.Open;
            }
            catch( SerializationException ex )
            {
                throw new SemanticException( "The semantic model contains an error.", ex );
            }
            catch( Exception ex )
            {
                // Every other exception, including the SemanticExceptions thrown inside this try,
                // becomes the inner exception of a new SemanticException.
                throw new SemanticException( "Unable to open semantic connection.", ex );
            }
        }

        /// <summary>
        /// Walks the resolver chain through Fallback. A resolver with a fallback is tried, a
        /// SemanticException from it stops the walk, and any other failure is traced as a warning
        /// before moving on. The last resolver is called unguarded, so its failure reaches Open.
        /// For a chain A to B where A throws an IOException, a warning is traced and B is tried.
        /// </summary>
        private void LoadModel()
        {
            for( var resolver = this.SemanticModelResolver; resolver != null; resolver = resolver.Fallback )
            {
                if( resolver.Fallback == null )
                {
                    this.ResolveAndLoadModel( resolver );
                    // After the last resolver succeeds, continue advances to its null Fallback and
                    // the loop ends.
                    continue;
                }

                try
                {
                    this.ResolveAndLoadModel( resolver );
                    break;
                }
                catch( SemanticException )
                {
                    throw;
                }
                catch( Exception ex )
                {
                    DiagContext.Engine.TraceWarning( "Unable to resolve data model. {0}", ex );
                }
            }
        }

        private void ResolveAndLoadModel( ISemanticModelResolver resolver )
        {
            var stream = resolver.Resolve( this.ConnectionString );
            // This InvalidOperationException is caught, traced and skipped by LoadModel for any
            // resolver except the last.
            if( stream == null )
            {
                throw new InvalidOperationException( $"The semantic model cannot be loaded according the following connection string: {this.ConnectionString}." );
            }

            // Stored before the later steps of Open run, so if Open fails afterwards, the next
            // Open reuses this definition instead of resolving again.
            this._modelDefinition = new SemanticModelDefinition( stream, true );
        }

        /// <summary>
        /// Close also drops the resolver, so a second Open throws until a resolver is assigned
        /// again. State is set back to Closed here.
        /// </summary>
        public void Close()
        {
            // The underlying connection exists only once Open has reached CreateConnection; the
            // reference itself is kept after closing.
            if( this._underlyingConnection != null )
            {
                this._underlyingConnection.Close();
            }

            this.SemanticModelResolver = null;
            this._modelDefinition = null;
            this._dbProviderFactory = null;
            this.State = ConnectionState.Closed;
        }

        public IDbTransaction BeginTransaction()
        {
            try
            {
                // A missing model makes UnderlyingConnection throw; that and any provider failure
                // come out as a SemanticException.
                return new SemanticTransaction( this.UnderlyingConnection.BeginTransaction() );
            }
            catch( Exception ex )
            {
                throw new SemanticException( "Unable to begin semantic transaction.", ex );
            }
        }

        public IDbCommand CreateCommand()
        {
            return new SemanticCommand( string.Empty, this );
        }

        public IEnumerable<SchemaItem> GetDataSourceSchema( SchemaType schemaType )
        {
            return this.GetDataSourceSchema( schemaType, null );
        }

        public IEnumerable<SchemaItem> GetDataSourceSchema( SchemaType schemaType, ISchemaFilter filter )
        {
            // schemaType and filter are ignored: the result is a single item for the loaded model,
            // and ModelDefinition throws when none is loaded.
            return new[] { new Definition.SchemaModelItem( this.ModelDefinition.Model ) };
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            if( this._underlyingConnection != null )
            {
                this._underlyingConnection.Dispose();
            }

            // The resolver is disposed only when it implements IDisposable; unlike Close, State is
            // left unchanged here.
            if( this.SemanticModelResolver as IDisposable != null )
            {
                ( (IDisposable)this.SemanticModelResolver ).Dispose();
            }

            this.SemanticModelResolver = null;
            this._modelDefinition = null;
            this._dbProviderFactory = null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shallow copy: Value is assigned rather than cloned, so a mutable value is still shared.
        /// </summary>
        private static CustomProperty Copy( CustomProperty property )
        {
            return new CustomProperty
            {
                Name = property.Name,
                DataType = property.DataType,
                Value = property.Value,
                XmlNamespace = property.XmlNamespace
            };
        }

        #endregion

        #region Inner Classes

        /// <summary>
        /// Carries the copied model properties to each UpdateDataSource call during Open.
        /// </summary>
        private sealed class SemanticModelResolverContext : ISemanticModelResolverContext
        {
            public CustomProperty[] ModelProperties { get; set; }
        }

        #endregion
    }
}
