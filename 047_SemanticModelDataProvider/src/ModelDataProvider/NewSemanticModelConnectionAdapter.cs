using System;
using System.Linq;
using GrapeCity.DataModel.SemanticProvider.Data;
using GrapeCity.DataModel.SemanticProvider.Data.Definition;
using GrapeCity.DataModel.SemanticProvider.Extensibility;
using GrapeCity.SemanticModelDataProvider.Extensibility.Data;
using SemanticModel = GrapeCity.DataModel.SemanticModeling.Definition.SemanticModel;

namespace SemanticModelDataProvider.ModelDataProvider
{
    /// <summary>
    /// 适配器类，用于将 GrapeCity.DataModel.SemanticProvider.Data.SemanticConnection
    /// 适配到 GrapeCity.SemanticModelDataProvider.Extensibility.Data.IDbConnection
    /// </summary>
    public sealed class NewSemanticModelConnectionAdapter : IDbConnection
    {
        private readonly IDataSourceConnectionContext _context;
        private SemanticConnection _connection;

        internal NewSemanticModelConnectionAdapter(IDataSourceConnectionContext context)
        {
            _context = context;
        }

        public string ConnectionString { get; set; }

        internal SemanticConnection Connection
        {
            get
            {
                if (_connection == null)
                {
                    throw new InvalidOperationException("The connection is not opened.");
                }
                return _connection;
            }
        }

        /// <summary>
        /// The model comes from the context's resolver when the context has one, else from the
        /// file or address the connection string names.
        /// </summary>
        public void Open()
        {
            var resolver = _context?.Get<ISemanticModelResolver>();
            _connection = resolver != null
                ? new SemanticConnection(ConnectionString, resolver)
                : new SemanticConnection(ConnectionString);
            _connection.Open();
        }

        public void Close()
        {
            _connection?.Close();
        }

        public IDbTransaction BeginTransaction()
        {
            return new NewSemanticModelTransactionAdapter(Connection.BeginTransaction());
        }

        public IDbCommand CreateCommand()
        {
            return new NewSemanticModelCommandAdapter(this, _context);
        }

        /// <summary>
        /// The semantic model the open connection answers queries over.
        /// </summary>
        internal SemanticModel Model
        {
            get
            {
                return Connection.GetDataSourceSchema(GrapeCity.DataModel.SemanticModeling.Data.SchemaType.Full)
                    .OfType<SchemaModelItem>().Single().Model;
            }
        }

        public void Dispose()
        {
            _connection?.Dispose();
            _connection = null;
        }
    }
}
