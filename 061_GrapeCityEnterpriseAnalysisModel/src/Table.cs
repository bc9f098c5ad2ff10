/*
 * Pivot or raw table whose only addition to TableBase is a constructor that sets TableType;
 * rendering and cloning come from TableBase.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    /// <summary>
    /// 数据透视表
    /// </summary>
    internal class Table : TableBase
    {
        public Table(TableType tableType)
        {
            this.TableType = tableType;
        }
    }
}
