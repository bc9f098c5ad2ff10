using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Identity.Database
{
    /// <summary>
    /// 身份服务的金仓数据库上下文类
    /// </summary>
    public class KingbaseISDbContext : ISDbContext
    {
        /// <summary>
        /// 身份服务的金仓数据库上下文类
        /// </summary>
        /// <param name="options">上下文配置参数</param>
        public KingbaseISDbContext(DbContextOptions<KingbaseISDbContext> options) : base(options)
        {

        }
    }
}
