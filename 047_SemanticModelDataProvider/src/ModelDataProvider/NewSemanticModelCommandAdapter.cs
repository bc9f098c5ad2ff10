using System;
using GrapeCity.DataModel.SemanticProvider.Data;
using GrapeCity.SemanticModelDataProvider.Extensibility.Data;
using SemanticModelDataProvider.ModelDataProvider.Utils;
using SemanticModelDataProvider.Query;

namespace SemanticModelDataProvider.ModelDataProvider
{
    /// <summary>
    /// 适配器类，用于将查询文本转为语义查询，并通过 SemanticCommand 执行
    /// </summary>
    public sealed class NewSemanticModelCommandAdapter : IDbCommand
    {
        private readonly NewSemanticModelConnectionAdapter _connection;
        private readonly SemanticCommand _command;
        private readonly NewSemanticModelParameterCollection _parameters;

        internal NewSemanticModelCommandAdapter(NewSemanticModelConnectionAdapter connection, IDataSourceConnectionContext context)
        {
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
            _command = (SemanticCommand)connection.Connection.CreateCommand();
            _command.ServiceProvider = context;
            _parameters = new NewSemanticModelParameterCollection(_command);
        }

        /// <summary>
        /// The query text, <c>SELECT fields FROM entity [WHERE filter]</c>.
        /// </summary>
        public string CommandText { get; set; }

        public CommandType CommandType
        {
            get { return CommandTypeAndBehaviorConverter.Convert(_command.CommandType); }
            set { _command.CommandType = CommandTypeAndBehaviorConverter.Convert(value); }
        }

        public IDataParameterCollection Parameters => _parameters;

        public IDataParameter CreateParameter()
        {
            return new NewSemanticModelParameterAdapter(_command.CreateParameter());
        }

        public IDataReader ExecuteReader()
        {
            return Execute(GrapeCity.DataModel.SemanticModeling.Data.CommandBehavior.Default);
        }

        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            return Execute(CommandTypeAndBehaviorConverter.Convert(behavior));
        }

        /// <summary>
        /// The query text becomes a semantic query over the connection's model, with its filters
        /// and the parameters supplied; the reader names its fields as the query text does.
        /// </summary>
        private IDataReader Execute(GrapeCity.DataModel.SemanticModeling.Data.CommandBehavior behavior)
        {
            var queryManager = new SemanticQueryManager(_connection.Model);
            _command.CommandText = queryManager.BuildSemanticQueryText(CommandText, true, _parameters);
            return new NewSemanticModelDataReaderAdapter(_command.ExecuteReader(behavior), queryManager);
        }

        public void Dispose()
        {
            _command.Dispose();
        }
    }
}
