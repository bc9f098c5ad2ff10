/*
 * ADO.NET provider factory that gives out this client's command, connection and parameter types;
 * data-source enumeration is not offered.
 */
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.Streaming.Client
{
    public class SemanticDataClientFactory : DbProviderFactory
    {
        #region Constructors

        /// <summary>
        /// Protected, so only derived types can create instances.
        /// </summary>
        protected SemanticDataClientFactory() { }
        #endregion

        public override bool CanCreateDataSourceEnumerator => false;

        public override DbCommand CreateCommand() => new SemanticDataCommand();

        public override DbConnection CreateConnection() => new SemanticDataConnection();

        public override DbParameter CreateParameter() => new StreamDataParameter();
    }
}
