using GrapeCity.Enterprise.Storage.Facade;
using System;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// 暴露直接执行SQL脚本。
    /// </summary>
    public interface IRawSQLFacade
    {
        /// <summary>
        /// 执行RawSQL脚本
        /// </summary>
        /// <param name="sqlBuilder">构造SQL脚本的方法.它的应该接受一个现有数据表名，你可以用StringFormat方法来对SQL脚本进行固定的格式化操作，返回一个完整的SQL脚本.为避免SQL注入，应该只将表名替换到SQL脚本中.</param>
        /// <returns></returns>
        public int ExecuteSQL(Func<string, string> sqlBuilder);
    }
}
