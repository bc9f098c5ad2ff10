/*
 * Scores a column by how unique its values are, using the row count kept on its table and the
 * unique-value statistics kept on the column.
 */
using System;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
    using Attribute=GrapeCity.DataModel.SemanticModeling.Definition.Attribute;
    using Column=GrapeCity.DataModel.RelationalProvider.Definition.Column;

    class ColumnUniquenessScorer : AttributeScorer
    {
        public override int Score(Attribute attribute, Column column)
        {
            int rowCount = column.Table.StatisticalProperties.GetValueOrDefault<int>("RowCount");
            int uniqueValues = column.StatisticalProperties.GetValueOrDefault<int>("UniqueValueCount");
            int uniqueValuePercent = column.StatisticalProperties.GetValueOrDefault<int>("UniqueValuePercent");
            // Without a unique-value percentage the score is zero, even when row and unique counts
            // exist.
            if (uniqueValuePercent == 0)
            {
                return 0;
            }

            // With both counts, the score is 100 times the square root of the unique ratio: 400
            // unique values in 10000 rows gives 20, and all 10000 unique gives 100. Without both
            // counts, the stored percentage is returned.
            return rowCount != 0 && uniqueValues != 0
                ? (int)(100 * Math.Sqrt((double)uniqueValues / rowCount))
                : uniqueValuePercent;
        }
    }
}
