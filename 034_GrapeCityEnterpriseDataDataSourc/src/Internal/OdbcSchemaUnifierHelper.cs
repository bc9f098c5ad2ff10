/*
 * Holds the fixed list of schema names whose views are left out of the unified views collection.
 */
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.Enterprise.Data.DataSource.ODBC.Internal
{
    internal class OdbcSchemaUnifierHelper
    {
        [SuppressMessage("Performance", "CA1861:避免将常量数组作为参数", Justification = "<挂起>")]
        public static string[] FilterTableSchemaName() => _schemaName;
        [SuppressMessage("Design", "CA1051:不要声明可见的实例字段", Justification = "<挂起>")]
        [SuppressMessage("Security", "CA2104:不要声明只读可变引用类型", Justification = "<挂起>")]
        [SuppressMessage("CodeQuality", "IDE0051:删除未使用的私有成员", Justification = "<挂起>")]
        [SuppressMessage("Reliability", "CA2211:非常量字段不应可见", Justification = "<挂起>")]
        [SuppressMessage("Design", "CA1051:不要声明可见的实例字段", Justification = "<挂起>")]
        [SuppressMessage("Minor Code Smell", "S3887:Defensive copies should be made of mutable collections returned to callers or received as parameters", Justification = "<挂起>")]
        private static string[] _schemaName = { "sys", "information_schema" };
    }
}
