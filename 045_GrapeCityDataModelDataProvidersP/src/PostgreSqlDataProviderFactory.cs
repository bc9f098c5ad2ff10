/*
 * Supplies the PostgreSQL pieces the data model asks a provider factory for: SQL syntax,
 * statistics, schema information, the Npgsql connection factory and a reader wrapper. The syntax,
 * statistics, schema and reader methods build a new object on every call, so callers share no
 * state through this factory.
 */
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using System.Data.Common;
using Npgsql;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.DataProviders.PostgreSQL
{
    /// <summary>
    /// 表示处理 PostgreSQL 数据库的工厂类。
    /// </summary>
    public class PostgreSqlDataProviderFactory : DataProviderFactory
    {
        /// <summary>
        /// 获取工厂名称。
        /// </summary>
        public override string Name => "POSTGRESQL";

        /// <summary>
        /// 创建 SQL 语法提供程序。
        /// </summary>
        public override SyntaxProvider CreateSyntaxProvider()
        {
            return new PostgreSqlSyntaxProvider();
        }

        /// <summary>
        /// 创建统计信息提供程序。
        /// </summary>
        public override StatisticsProvider CreateStatisticsProvider()
        {
            // The statistics provider gets its own fresh syntax provider rather than one shared
            // with other callers.
            return new PostgreSqlStatisticsProvider(CreateSyntaxProvider());
        }

        /// <summary>
        /// 创建架构信息提供程序。
        /// </summary>
        public override SchemaProvider CreateSchemaProvider()
        {
            return new PostgreSqlSchemaProvider();
        }

        /// <summary>
        /// 创建供数据访问使用的 DbProviderFactory 对象。
        /// </summary>
        public override DbProviderFactory CreateDbProviderFactory()
        {
            // Npgsql exposes one shared factory instance, so this is never a new object per call.
            return NpgsqlFactory.Instance;
        }

        /// <summary>
        /// 创建封装指定数据读取器的数据读取器。
        /// </summary>
        /// <param name="nativeReader">要封装的数据读取器。</param>
        public override IDataReader CreateDataReader(System.Data.IDataReader nativeReader)
        {
            // Each wrapped reader receives a new schema provider, which it later uses to describe
            // the native reader's columns.
            return new PostgreSqlDataReader(nativeReader, CreateSchemaProvider());
        }
    }
}
