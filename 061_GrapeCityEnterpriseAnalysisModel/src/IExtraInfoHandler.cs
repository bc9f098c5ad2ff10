/*
 * Declares how column metadata becomes query pieces. A Column, optionally with a date offset or
 * sort settings, becomes an element node, a group-by node, a DaxExpressionItem or plain text.
 * Implementations also report the default table name and whether a column is calculated, and build
 * the table nodes that select or add columns for a target table.
 */
using System.Collections.Generic;

using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    /// <summary>
    /// 额外信息处理者
    /// </summary>
    internal interface IExtraInfoHandler
    {
        IDaxElement ColumnHandleExtraInfoExpressionElement(Column column);
        /// <summary>
        /// By default the order is ascending and useCNSort is off.
        /// </summary>
        IDaxElement ColumnHandleExtraInfoExpressionElementOnlyName(Column column, bool isASC = true, bool useCNSort = false);
        IDaxElement DateOffsetValueHandleExtraInfoExpressionElement(Column column, DateOffsetValue dateOffset);
        IDaxElement ColumnHandleExtraInfoGroupByElement(Column column);
        DaxExpressionItem ColumnHandleExtraInfoDaxExpression(Column column);
        string ColumnHandleExtraInfoText(Column column);

        string GetDefaultTableName();
        bool IsCalcColumn(Column column);

        IDaxElement CreateSelectAttributes(IEnumerable<Column> columns = null, Column otherColumn = null, string baseTableName = null);
        /// <summary>
        /// 从fromTable 到 column所在实体表之间的路径有一对多时使用SELECTCOLUMNS, 对于计算字段要特殊处理
        /// </summary>
        IDaxElement CreateSelectColumns(string baseTableName, Column column, List<(IDaxElement, IDaxElement)> list = null);
        IDaxElement CreateSelectAttributesOrSelectColumns(string targeTableName, Column column);
        IDaxElement CreateAddColumnsOrSelectColumns(string targeTableName, Column column, List<(IDaxElement, IDaxElement)> extraList);

        /// <summary>
        /// Every parameter is optional, so a caller may pass any subset of them, including none.
        /// </summary>
        IDaxElement CreateAddColumnsOrSelectAttributes(DateOffsetValue dateOffset = null, Column ohterColumn = null, string targetTableName = null, Column[] divideByGroupColumns = null);
    }
}
