using System.Collections.Generic;
using System.Data.Common;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.AdoBase.FileDataSource;

namespace GrapeCity.Enterprise.Data.DataSource.Csv.Internal
{
    /// <summary>
    /// 提供专用于 CSV 数据库的 <see cref="DbCommand"/>。
    /// </summary>
    public class CsvCommandImpl : FileDataSourceCommand<CsvCommandImpl>
    {
        private CsvConnectionImpl _connection;
        private CsvParseConfiguration _config;
        private string _sourceDescription;

        /// <summary>
        /// 初始化 <see cref="CsvCommandImpl"/> 的新实例。
        /// </summary>
        public CsvCommandImpl()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CsvCommandImpl" /> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="sourceDescription">The source description.</param>
        /// <param name="config">The parse configuration.</param>
        public CsvCommandImpl(CsvConnectionImpl connection, string sourceDescription, CsvParseConfiguration config)
        {
            _connection = connection;
            _sourceDescription = sourceDescription;
            _config = config;
        }

        /// <summary>
        /// 获取或设置 <see cref="CsvCommandImpl"/> 使用的 <see cref="System.Data.Common.DbConnection"/>。
        /// </summary>
        protected override DbConnection DbConnection
        {
            get { return _connection; }
            set { _connection = value as CsvConnectionImpl; }
        }

        /// <inheritdoc />
        protected override List<FileDataTable> GetFullyLoadedFileDataTables(List<FileDataTable> fileDataTablesInitByOpen)
        {
            // The whole file is already loaded when the connection opens, so the tables are
            // returned as they are.
            return fileDataTablesInitByOpen;
        }

        /// <inheritdoc />
        public override void Prepare()
        {
        }

        protected override int ExecuteNonQueryCore()
        {
            // The source is read-only; non-query execution is always rejected.
            throw new GcException(GcErrorCode.NotSupported);
        }
    }
}
