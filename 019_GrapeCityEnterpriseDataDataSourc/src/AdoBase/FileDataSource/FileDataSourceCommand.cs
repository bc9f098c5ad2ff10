using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.AdoBase;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;

namespace GrapeCity.Enterprise.Data.DataSource.AdoBase.FileDataSource
{
    /// <summary>
    /// Command over the tables of a <see cref="FileDataSourceConnection"/>: the rows the open left
    /// out are loaded first, then the query runs in memory.
    /// </summary>
    public abstract class FileDataSourceCommand<TCommandImpl> : GCCommandBase<TCommandImpl>
    {
        /// <summary>
        /// Completes the tables that the open loaded only partly.
        /// </summary>
        protected abstract List<FileDataTable> GetFullyLoadedFileDataTables(List<FileDataTable> fileDataTablesInitByOpen);

        protected override SourceTable ExecutePrimitiveSql(SelectStatement select)
        {
            var connection = (FileDataSourceConnection)Connection;
            if (connection.State != ConnectionState.Open)
            {
                throw new GcException(GcErrorCode.ConnectionIsNotOpen);
            }

            if (connection.FileDataCache.Any(t => !t.Finished))
            {
                connection.FileDataCache = GetFullyLoadedFileDataTables(connection.FileDataCache);
            }

            var tables = connection.FileDataCache.Select(t => t.GetEquivalentSourceTable()).ToList();
            return new MemorySqlExecutor(tables).Execute(select, Parameters.Cast<DbParameter>()).ToSourceTable();
        }

        public override int CommandTimeout { get; set; }

        public override CommandType CommandType
        {
            get => CommandType.Text;
            set { }
        }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource
        {
            get => UpdateRowSource.None;
            set { }
        }

        public override void Cancel()
        {
        }
    }
}
