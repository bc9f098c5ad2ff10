/*
 * A column's name and logical data type, as the SQL generator reads them.
 */
namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
    public interface ICotColumn
    {
        string Name { get; }
        ColumnLogicalDataType LogicalDataType { get; }
    }
}
