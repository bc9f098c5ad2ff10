/*
 * Declares SQL access to a memory database reached through a proxy: raw commands, parameterized
 * queries that return a DbDataReader, table add, update and delete, row inserts and expiration
 * updates. A provider holds the proxy URI and the HTTP authorization header. A tenant listing
 * service is declared here as well.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Dataset;

namespace Grapecity.Enterprise.Server.Services
{
    public interface IDatabaseOperationService
    {
        IMemoryDbProvider MemoryDbProvider { get; }

        Task<SqlExecuteResult> ExecuteSqlCommandAsync(string sql);

        /// <summary>
        /// sqlParameter carries values only, with no names.
        /// </summary>
        Task<DbDataReader> ExecuteQuerySqlAsync(string sql, List<object> sqlParameter);

        Task<SqlExecuteResult> AddTableAsync(AddTableParam param);

        /// <summary>
        /// Takes the same AddTableParam type as AddTableAsync.
        /// </summary>
        Task<SqlExecuteResult> UpdateTableAsync(AddTableParam param);

        Task<SqlExecuteResult> DeleteTableAsync(string tableName);

        Task<SqlExecuteResult> InsertDataAsync(InsertDataParam param);

        /// <summary>
        /// expirationTime is a plain long, not a DateTime or TimeSpan.
        /// </summary>
        Task<SqlExecuteResult> UpdateExpirationTimeAsync(string tableName, long expirationTime);
    }

    public interface IMemoryDbProvider
    {
        string MemoryDbProxyUri { get; }

        /// <summary>
        /// AuthenticationHeaderValue is the System.Net.Http.Headers type for an HTTP Authorization
        /// header.
        /// </summary>
        AuthenticationHeaderValue AuthenticationHeaderValue { get; }
    }

    public interface ITenantService
    {
        Task<IEnumerable<TenantBizModel>> GetTenantsAsync();
    }
}
