/*
 * A SQL part that also carries its item kind, its dimension, aggregation and calculated-value
 * roles, and an expression, alias and related information.
 */
namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
    internal interface IItem : ISQLPart
    {
        ItemType ItemType { get; set; }
        DimensionType DimensionType { get; set; }
        AggregationValueType AggregationValueType { get; set; }
        CalcValueType CalcValueType { get; set; }
        string Expr { get; set; }
        string Alias { get; set; }
        string RelatedInfo { get; set; }
    }
}
