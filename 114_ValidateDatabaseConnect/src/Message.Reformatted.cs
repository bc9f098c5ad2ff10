/*
 * Constant error texts that the connection checker writes to standard output when a check fails;
 * being const, each value is compiled into the code that uses it.
 */
namespace ValidateDatabaseConnect
{
    static class Message
    {
        public const string InvalidDatabaseConfiguration     = "无效的数据库配置";
        public const string InvalidServiceAccountName        = "无效的服务账户名";
        public const string InvalidServiceAccountPassword    = "无效的服务账户密码";
        public const string UnsupportedDatabaseType          = "数据库类型不支持";
        public const string UnsupportedPostgreSQLVersion     = "支持的PostgreSQL服务器的最低版本为10";
    }
}
