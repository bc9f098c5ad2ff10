using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Identity.Database
{
    /// <summary>
    /// 身份服务的达梦数据库上下文类
    /// </summary>
    public class DMISDbContext : ISDbContext
    {
        /// <summary>
        /// 身份服务的达梦数据库上下文类
        /// </summary>
        /// <param name="options">上下文配置参数</param>
        public DMISDbContext(DbContextOptions<DMISDbContext> options) : base(options)
        {

        }
    }
}
