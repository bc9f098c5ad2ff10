using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Identity.Database
{
    /// <summary>
    /// 身份服务的PostgreSql数据库上下文类
    /// </summary>
    public class PostgresISDbContext : ISDbContext
    {
        /// <summary>
        /// 身份服务的PostgreSql数据库上下文类
        /// </summary>
        /// <param name="options">上下文配置参数</param>
        public PostgresISDbContext(DbContextOptions<PostgresISDbContext> options) : base(options)
        {

        }
    }
}
