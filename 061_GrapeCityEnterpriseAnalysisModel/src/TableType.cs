/*
 * Names the kinds of table; TableBase defaults to RawTable.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    public enum TableType
    {
        PivotTable,
        RawTable
    }
}
