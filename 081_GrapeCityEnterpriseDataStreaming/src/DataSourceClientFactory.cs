using System.Data.Common;

namespace GrapeCity.Enterprise.Data.Streaming.Client
{
    /// <summary>
    /// DataSource client factory
    /// </summary>
    public class DataSourceClientFactory : DbProviderFactory
    {
        /// <summary>
        /// Initializes a new instance of <see cref="DataSourceClientFactory"/>
        /// </summary>
        protected DataSourceClientFactory() { }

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
        public override DbCommand CreateCommand() => new DataSourceCommand();

        /// <summary>
        /// Returns a new instance of the provider's class that implements the <see cref="T:System.Data.Common.DbConnection"/>
        /// class.
        /// </summary>
        /// <returns>
        /// A new instance of <see cref="T:System.Data.Common.DbConnection"/>.
        /// </returns>
        public override DbConnection CreateConnection() => new DataSourceConnection();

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
