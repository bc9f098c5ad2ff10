/*
 * Describes a query table that renders itself as DAX text. It carries a model id, a table kind, a
 * query statement and a Handler function that maps one IDataReader to another.
 */
using System.Data;

using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    public interface ITable
    {
        /// <summary>
        /// 本次模型的ID
        /// </summary>
        string ModelID { get; set; }
        /// <summary>
        /// 表的类型
        /// </summary>
        TableType TableType { get; set; }
        DaxQueryStatement QueryStatement { get; set; }

        System.Func<IDataReader, IDataReader> Handler { get; set; }
        /// <summary>
        /// 返回Dax表达式的字符串
        /// </summary>
        /// <returns></returns>
        string ToDaxString();
    }
}
