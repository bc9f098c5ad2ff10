using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Identity.Database
{
    /// <summary>
    /// 身份服务的Oracle数据库上下文类
    /// </summary>
    public class OracleISDbContext : ISDbContext
    {
        /// <summary>
        /// 身份服务的Oracle数据库上下文类
        /// </summary>
        /// <param name="options">上下文配置参数</param>
        public OracleISDbContext(DbContextOptions<OracleISDbContext> options) : base(options)
        {

        }
    }
}
