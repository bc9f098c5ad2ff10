/*
 * Measures how wide column values are. Eligible columns get a query that takes the length of each
 * value's text form and aggregates it, and the resulting row is read back into the column's
 * statistical properties. GatherStatistics reads a row produced from the expressions that
 * BuildColumnExpressions adds, so both must agree on the names from AvgQName, MaxQName, MinQName
 * and StDevQName.
 */
using System;

using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticProvider.Querying;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.SemanticProvider.Compilation;
using GrapeCity.DataModel.RelationalProvider.Resources;
using GrapeCity.DataModel.SemanticModeling.Definition;

using Attribute = GrapeCity.DataModel.SemanticProvider.Querying.Attribute;
using Expression = GrapeCity.DataModel.SemanticProvider.Querying.Expression;

namespace GrapeCity.DataModel.RelationalProvider.Generation.DataSourceViewTools
{
    public class ColumnWidthStatisticsProvider : ColumnStatisticsProvider
    {
        /// <summary>
        /// A column passes only if it is not a blob, is not of type Guid, DateTime, bool or byte[],
        /// and the base rule does not skip it.
        /// </summary>
        protected override bool SkipColumn(Column column)
        {
            return column.IsBlob || (column.Type == typeof(Guid)) || (column.Type == typeof(DateTime))
                || (column.Type == typeof(bool)) || (column.Type == typeof(byte[])) || (base.SkipColumn(column));
        }

        protected override void BuildColumnExpressions(Node root, Column column)
        {
            var binding = BindingFactory.CreateBinding(column);
            var widthAtt = new Attribute(column.DbColumnName, false, false, 0, binding);

            root.Expressions.Add(widthAtt);

            Expression columnExpression = widthAtt;

            // Decimal, float and double values go through Trunc(value, 0) first, so 12.75 is
            // measured as 12.
            switch (Type.GetTypeCode(column.Type))
            {
                case TypeCode.Decimal:
                case TypeCode.Single:
                case TypeCode.Double:
                    columnExpression = columnExpression.Apply(FunctionDescriptors.Trunc, 0.AsLiteral());
                    break;
            }

            // Non-strings become Text(value, 40); strings become LeftTrim(RightTrim(value)), so
            // padding does not count: "  ab " has length 2.
            if (column.Type != typeof(string))
            {
                columnExpression = columnExpression.Apply(FunctionDescriptors.Text, 40.AsLiteral());
            }
            else
            {
                columnExpression = columnExpression.Apply(FunctionDescriptors.RightTrim, FunctionDescriptors.LeftTrim);
            }

            columnExpression = columnExpression.Apply(FunctionDescriptors.Length);

            // Only the outer function of each chain carries the name that GatherStatistics looks
            // up. The average is taken over Float(length) and, like StDev, is wrapped in Decimal.
            root.Expressions.Add(columnExpression.Apply(FunctionDescriptors.Float, FunctionDescriptors.Average).Apply(AvgQName(column), FunctionDescriptors.Decimal));
            root.Expressions.Add(columnExpression.Apply(MaxQName(column), FunctionDescriptors.Max));
            root.Expressions.Add(columnExpression.Apply(MinQName(column), FunctionDescriptors.Min));
            root.Expressions.Add(columnExpression.Apply(FunctionDescriptors.StDev).Apply(StDevQName(column), FunctionDescriptors.Decimal));
        }

        protected override void GatherStatistics(IDataReader reader, Column column)
        {
            // Lookups use the same names assigned in BuildColumnExpressions.
            var avgOrdinal = reader.GetOrdinal(AvgQName(column));
            var maxOrdinal = reader.GetOrdinal(MaxQName(column));
            var minOrdinal = reader.GetOrdinal(MinQName(column));
            var stDevOrdinal = reader.GetOrdinal(StDevQName(column));

            // DBNull aggregates are stored as 0; min and max become ints, and average and
            // deviation become doubles.
            var raw = reader.GetValue(minOrdinal);
            var minValue = DBNull.Value.Equals(raw) ? 0 : Convert.ToInt32(raw);

            raw = reader.GetValue(maxOrdinal);
            var maxValue = DBNull.Value.Equals(raw) ? 0 : Convert.ToInt32(raw);

            raw = reader.GetValue(avgOrdinal);
            var avgValue = DBNull.Value.Equals(raw) ? 0.0 : Convert.ToDouble(raw);

            raw = reader.GetValue(stDevOrdinal);
            var stDevValue = DBNull.Value.Equals(raw) ? 0.0 : Convert.ToDouble(raw);

            column.StatisticalProperties["MinWidth"] = minValue;
            column.StatisticalProperties["MaxWidth"] = maxValue;
            column.StatisticalProperties["AvgWidth"] = avgValue;
            column.StatisticalProperties["StDevWidth"] = stDevValue;
        }
    }
}
