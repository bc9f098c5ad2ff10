/*
 * Produces the dimension part of a pivot query. The constructor runs the calculated-filter step
 * first. Build then creates an attribute query table for the model's dimensions, restricts its
 * columns through the filter start table, and wraps them in a named attribute table. That table is
 * added to TableList, and its columns become the dimension output columns.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Builders;
using GrapeCity.Enterprise.AnalysisModel.ProviderInfo;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Converters
{
    internal class DimensionsConverter : ConverterBase
    {
        public DimensionsConverter(IModelContext modelContext, PivotModel pivotModel, FilterTree globalFilter, BuilderBase builder, ExtensionInfo extentionInfo, ILoggerFactory loggerFactory) :
            base(modelContext, pivotModel, globalFilter, builder, extentionInfo, loggerFactory)
        {
            // Calling this in the constructor sets OriginalTable and FilterExp before Build asks
            // GetQueryColumnsAfterCalcFilter for the joined columns.
            BuildCalcFilter();
        }

        public override void Build()
        {
            if (PivotModel.Dimensions != null && PivotModel.Dimensions.Any())
            {
                Logger.LogDebug("Start dimension converter");

                var tempTable = Helper.BuildAttributeQueryTable(this.PivotModel, this.GlobalFilter, PivotElementTypeEnum.Dimension);
                tempTable.Distinct = Helper.NeedDistinct(PivotElementTypeEnum.Dimension);


                var tempQueryColumns = GetQueryColumnsAfterCalcFilter(PivotElementTypeEnum.Dimension, tempTable);

                // The new table is named by Helper.GetCTEName from the temporary table, and its
                // columns are rebuilt from the filtered query columns.
                var tempCTE = new AttributeQueryTable(Helper.GetCTEName(tempTable));
                tempCTE.AddColumns(tempQueryColumns.Select(attributeColumn => Helper.CreateAttributeColumn(attributeColumn)));
                tempCTE.Distinct = Helper.NeedDistinct(PivotElementTypeEnum.Dimension);
                TableList.Add(tempCTE);

                OutputColumns.AddRange(tempCTE.QueryColumns.Select(x => (PivotElementTypeEnum.Dimension, x)));
            }

        }

    }

}
