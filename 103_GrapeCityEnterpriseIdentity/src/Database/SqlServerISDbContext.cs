using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Identity.Database
{
    /// <summary>
    /// 身份服务的SqlServer数据库上下文类
    /// </summary>
    public class SqlServerISDbContext : ISDbContext
    {
        /// <summary>
        /// 身份服务的SqlServer数据库上下文类
        /// </summary>
        /// <param name="options">上下文配置参数</param>
        public SqlServerISDbContext(DbContextOptions<SqlServerISDbContext> options) : base(options)
        {

        }
    }
}
