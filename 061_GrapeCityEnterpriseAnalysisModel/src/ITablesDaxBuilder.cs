/*
 * Returns one tuple per table so that each reader handler travels with its elements; the handler
 * has the same signature as ITable.Handler.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    internal interface ITablesDaxBuilder
    {
        /// <summary>
        /// 表名、表达式、表使用的处理方法
        /// </summary>
        /// <returns></returns>
        List<(string, List<IDaxElement>, Func<IDataReader, IDataReader>)> Build();
    }
}
