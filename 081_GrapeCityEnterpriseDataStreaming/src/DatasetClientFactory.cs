using System.Data.Common;

namespace GrapeCity.Enterprise.Data.Streaming.Client
{
    /// <summary>
    /// Dataset client factory
    /// </summary>
    public class DatasetClientFactory : DbProviderFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DatasetClientFactory"/> class.
        /// </summary>
        protected DatasetClientFactory()
        {
        }

        /// <summary>
        /// Gets a value that indicates whether the <see cref="DbProviderFactory"/> supports the DataSourceEnumerator
        /// class.
        /// </summary>
        /// <returns>
        /// true if the DataSourceEnumerator class is supported; otherwise, false.
        /// </returns>
        public override bool CanCreateDataSourceEnumerator => false;

        /// <summary>Returns a new instance of the provider's class that implements the <see cref="T:System.Data.Common.DbCommand" />
        /// class.</summary>
        /// <returns>A new instance of <see cref="T:System.Data.Common.DbCommand" />.</returns>
        public override DbCommand CreateCommand() => new DatasetCommand();

        /// <summary>
        /// Returns a new instance of the provider's class that implements the <see cref="T:System.Data.Common.DbConnection"/>
        /// class.
        /// </summary>
        /// <returns>
        /// A new instance of <see cref="T:System.Data.Common.DbConnection"/>.
        /// </returns>
        public override DbConnection CreateConnection() => new DatasetConnection();

        /// <summary>
        /// Returns a new instance of the provider's class that implements the <see cref="T:System.Data.Common.DbParameter"/>
        /// class.
        /// </summary>
        /// <returns>
        /// A new instance of <see cref="T:System.Data.Common.DbParameter"/>.
        /// </returns>
        public override DbParameter CreateParameter() => new StreamDataParameter();
    }
}
