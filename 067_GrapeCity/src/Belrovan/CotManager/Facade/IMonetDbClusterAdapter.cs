/*
 * Declares how callers obtain MonetDB instance details: Create and Get both map a schema name and
 * a table name to one AnalysisDbInfo, and GetAll returns an array of them.
 */
using GrapeCity.Enterprise.CotManager.Abstractions;
using System.Threading.Tasks;

namespace Belrovan.CotManager.Facade
{
    public interface IMonetDbClusterAdapter
    {
        /// <summary>
        /// 数据库路由，在一定的策略下决定写入哪个MonetDB数据库实例内，通过参数的方式决定当前数据库实例的内容
        /// cotkey是等价的，因为会保证首先调用获取实例的方法之后再调用其他写入方法
        /// </summary>
        Task<AnalysisDbInfo> Create(string schemaName, string tableName);

        /// <summary>
        ///  数据库路由 通过路由所在机器Id、COT Key获取当前数据库实例
        /// </summary>
        Task<AnalysisDbInfo> Get(string schemaName, string tableName);

        /// <summary>
        /// 获取所有数据库实例
        /// </summary>
        Task<AnalysisDbInfo[]> GetAll();
    }
}
