/*
 * Builds a flat view of a data source of either of two kinds. Embedded sources carry a provider
 * and a connection string, and referenced sources carry a document id and a version.
 * FromDataSource checks the source's type first, then reads the matching typed view through
 * Read<T> and leaves the other kind's fields null. Any other type value throws
 * InvalidOperationException.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using System;

namespace GrapeCity.Enterprise.Server.AnalysisModel.ViewModels
{
    /// <summary>
    /// DataSource视图模型
    /// </summary>
    public class DataSourceInfoViewModel
    {
        /// <summary>
        /// 获取或设置DataSource的id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 获取或设置DataSource的类型
        /// </summary>
        public DataSourceType Type { get; set; }

        /// <summary>
        /// 标识数据提供程序的名称
        /// </summary>
        public string Provider { get; set; }

        /// <summary>
        /// 获取或设置连接字符串。
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// 引用数据源文档Id
        /// </summary>
        public string DocumentId { get; set; }

        /// <summary>
        /// 引用数据源版本
        /// </summary>
        public int? DocumentVersion { get; set; }

        /// <summary>
        /// 从DataSource转换为DataSourceInfoViewModel
        /// </summary>
        /// <param name="datasource">原DataSource</param>
        /// <returns>返回转换后的DataSourceInfoViewModel</returns>
        public static DataSourceInfoViewModel FromDataSource(IDataSource datasource)
        {
            // Type picks which Read<T> view applies, so it is checked before reading. For example,
            // an Embedded source yields Provider and ConnectionString, while DocumentId and
            // DocumentVersion stay null.
            if (datasource.Type == DataSourceType.Embedded)
            {
                var embedded = datasource.Read<IEmbeddedDataSource>();
                return new DataSourceInfoViewModel() { Id = datasource.Id, Type = DataSourceType.Embedded, Provider = embedded.Provider, ConnectionString = embedded.ConnectionString };
            }
            else if (datasource.Type == DataSourceType.Reference)
            {
                var refds = datasource.Read<IReferencedDatasource>();
                // For references the reverse holds: Provider and ConnectionString are left null.
                return new DataSourceInfoViewModel() { Id = datasource.Id, Type = DataSourceType.Reference, DocumentId = refds.DocumentId, DocumentVersion = refds.DocumentVersion };
            }
            else
            { throw new InvalidOperationException("Wrong enum value of DataSourceType."); }
        }
    }
}
