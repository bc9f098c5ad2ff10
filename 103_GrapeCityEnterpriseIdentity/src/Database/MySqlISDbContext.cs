using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Identity.Database
{
    /// <summary>
    /// 身份服务的MySql数据库上下文类
    /// </summary>
    public class MySqlISDbContext : ISDbContext
    {
        /// <summary>
        /// 身份服务的MySql数据库上下文类
        /// </summary>
        /// <param name="options">上下文配置参数</param>
        public MySqlISDbContext(DbContextOptions<MySqlISDbContext> options) : base(options)
        {

        }
    }
}
