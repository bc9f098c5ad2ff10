using System;
using System.IO;
using System.Linq;
using System.Xml;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Serialization;
using GrapeCity.DataModel.SemanticProvider.Compilation;
using GrapeCity.DataModel.SemanticProvider.Extensibility;
using GrapeCity.DataModel.SemanticProvider.Querying;

namespace GrapeCity.DataModel.SemanticProvider.Data
{
    /// <summary>
    /// A command whose text is a semantic query (its XML). Executing it compiles the query against
    /// the connection's model, builds the provider's command from the query trees and reads its
    /// rows through a <see cref="SemanticDataReader"/>.
    /// </summary>
    public sealed class SemanticCommand : IDbCommand
    {
        private readonly SemanticParameterCollection _parameters = new SemanticParameterCollection();
        private SemanticQuery _semanticQuery;
        private IDbCommand _underlyingCommand;

        public SemanticCommand()
            : this(string.Empty, null)
        {
        }

        public SemanticCommand(string commandText, SemanticConnection connection)
        {
            this.CommandText = commandText;
            this.Connection = connection;
            this.CommandType = CommandType.Text;
        }

        /// <summary>
        /// Services handed to the query builder and the provider's command builder.
        /// </summary>
        public SemanticModeling.Extensibility.IServiceProvider ServiceProvider { get; set; }

        /// <summary>
        /// The query read from the command text by the last execution.
        /// </summary>
        internal SemanticQuery SemanticQuery
        {
            get { return this._semanticQuery; }
        }

        public string CommandText { get; set; }

        public int CommandTimeout { get; set; }

        public CommandType CommandType { get; set; }

        public IDbConnection Connection { get; set; }

        public IDbTransaction Transaction { get; set; }

        public IDataParameterCollection Parameters
        {
            get { return this._parameters; }
        }

        public IDataParameter CreateParameter()
        {
            return new SemanticParameter();
        }

        public IDataReader ExecuteReader()
        {
            return this.ExecuteReader(CommandBehavior.Default);
        }

        public IDataReader ExecuteReader(CommandBehavior commandBehavior)
        {
            var connection = this.Connection as SemanticConnection;
            if (connection == null || connection.State != ConnectionState.Open)
            {
                throw new SemanticException("The command needs an open semantic connection.");
            }

            if (this.CommandType != CommandType.Text)
            {
                throw new SemanticException("Only text commands are supported.");
            }

            var model = connection.ModelDefinition.Model;
            var semanticQuery = this.ReadQuery();
            semanticQuery.SemanticModel = model;
            this.ApplyParameters(semanticQuery);
            this._semanticQuery = semanticQuery;

            var result = SemanticQueryCompiler.DefaultInstance.Compile(semanticQuery);
            if (!result.IsSuccessful)
            {
                throw new SemanticException("The compilation of the query raises errors.", result.Errors, this.CommandText);
            }

            var serviceProvider = this.ServiceProvider ?? EmptyServiceProvider.Instance;
            var trees = new QueryBuilder(new SemanticModelFunctionCompilerManager(), serviceProvider).Build(semanticQuery);

            var builder = connection.DbProviderFactory.CreateCommandBuilder(serviceProvider, model.DataSourceView) as ISemanticCommandBuilder;
            if (builder == null)
            {
                throw new SemanticException("The data source view provider doesn't build semantic commands.");
            }

            foreach (var tree in trees)
            {
                builder.Add(tree);
            }

            var command = builder.BuildCommand();
            command.Connection = connection.UnderlyingConnection;
            if (this.CommandTimeout > 0)
            {
                command.CommandTimeout = this.CommandTimeout;
            }

            this._underlyingCommand = command;
            try
            {
                return new SemanticDataReader(command.ExecuteReader(commandBehavior), builder.BuildFieldMaps());
            }
            catch (Exception ex)
            {
                throw new SemanticException("Unable to execute semantic command.", ex, command.CommandText);
            }
        }

        public void Cancel()
        {
            if (this._underlyingCommand != null)
            {
                this._underlyingCommand.Cancel();
            }
        }

        public void Dispose()
        {
            if (this._underlyingCommand != null)
            {
                this._underlyingCommand.Dispose();
                this._underlyingCommand = null;
            }
        }

        private SemanticQuery ReadQuery()
        {
            if (string.IsNullOrEmpty(this.CommandText))
            {
                throw new SemanticException("The command text is empty.");
            }

            try
            {
                using (var reader = XmlReader.Create(new StringReader(this.CommandText)))
                {
                    var semanticQuery = new SemanticQuerySerializationManager().Read(reader);
                    if (semanticQuery == null)
                    {
                        throw new SemanticException("The command text holds no semantic query.");
                    }
                    return semanticQuery;
                }
            }
            catch (SemanticModeling.Serialization.SerializationException ex)
            {
                throw new SemanticException("The semantic query contains an error.", ex);
            }
            catch (XmlException ex)
            {
                throw new SemanticException("The semantic query contains an error.", ex);
            }
        }

        /// <summary>
        /// Values given to the command's parameters replace those of the query's parameters of
        /// the same name.
        /// </summary>
        private void ApplyParameters(SemanticQuery semanticQuery)
        {
            foreach (var parameter in this._parameters)
            {
                var semanticParameter = parameter as SemanticParameter;
                if (semanticParameter != null && !semanticParameter.IsValueSpecified)
                {
                    continue;
                }

                var queryParameter = semanticQuery.Parameters.FirstOrDefault(p => string.Equals(p.Name, parameter.Name, StringComparison.OrdinalIgnoreCase));
                if (queryParameter != null)
                {
                    queryParameter.Value = parameter.Value;
                }
            }
        }

        private sealed class EmptyServiceProvider : SemanticModeling.Extensibility.IServiceProvider
        {
            public static readonly EmptyServiceProvider Instance = new EmptyServiceProvider();

            public T Get<T>() where T : class
            {
                return null;
            }
        }
    }
}
