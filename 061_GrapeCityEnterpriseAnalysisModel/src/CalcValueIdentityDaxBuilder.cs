/*
 * Builds DAX that evaluates the base value with filters removed from every model dimension not
 * listed among the divide-by columns. The name encodes the divide type, the model positions of the
 * divide-by columns and the value type. GetExpression hands the REMOVEFILTERS element to a
 * ValueDaxBuilderSummarize. DIVIDE_TABLE, or divide-by columns that cover all dimensions, yield no
 * REMOVEFILTERS, so the value keeps its full filter context.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    using GrapeCity.Enterprise.AnalysisService.Facade;
    using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Extensions.Logging;

    internal class CalcValueIdentityDaxBuilder : CalcValueBase
    {
        public IdentityValue CalcValue { get; set; }

        public CalcValueIdentityDaxBuilder(
            IdentityValue calcValue,
            PivotModel pivotModel,
            List<CustomAttributeExt> customAttributes,
            FilterTree globalFilter,
            IReadOnlyDictionary<string, object> extensionInfo,
            ILoggerFactory loggerFactory,
            IModelContext modelContext)
            : base(
                pivotModel,
                customAttributes,
                globalFilter,
                extensionInfo,
                loggerFactory,
                modelContext)
        {
            CalcValue = calcValue;
        }

        public string GetName()
        {
            var divideByColumnIndexsStr = string.Empty;
            // A null or empty divide-by list leaves the index part empty, which gives
            // "<DivideType>______<Type>".
            if (CalcValue.DivideBy.Columns?.Any() == true)
            {
                var columnIndexs = new List<int>();
                var modelDimensions = Model.Dimensions.Select(x => x.Column).ToList();
                // Indices follow model dimension order, not divide-by order. With dimensions [A,
                // B, C] and divide-by [C, A], the index string is "0___2".
                for (var i = 0; i < modelDimensions.Count; i++)
                {
                    var columnName = Helper.CreateFullNameWithSubType(modelDimensions[i]);
                    // Here columns match by their full name with subtype;
                    // GetRemoveDimensionsExpression matches with Helper.ColumnExactEqual instead.
                    if (CalcValue.DivideBy.Columns.Select(Helper.CreateFullNameWithSubType).Any(x => x.Equals(columnName)))
                    {
                        columnIndexs.Add(i);
                    }
                }
                divideByColumnIndexsStr = string.Join("___", columnIndexs);
            }
            var name = string.Format("{0}{1}{2}{3}{4}", CalcValue.DivideBy.Type, "___", divideByColumnIndexsStr, "___", CalcValue.Type);
            return Helper.CreateFullName(Helper.ConvertComputationalValueToValue(CalcValue.Value),name);
        }

        public IDaxElement GetExpression(IDaxElement filterExpression = null, IEnumerable<IDaxElement> calcFilters = null)
        {
            var removeDimensionsExpression = GetRemoveDimensionsExpression();
            var valueBuilder = new ValueDaxBuilderSummarize(
                Helper.ConvertComputationalValueToValue(CalcValue.Value),
                Model, CustomAttributes, GlobalFilter, ExtensionInfo, LoggerFactory, ModelContext);
            return valueBuilder.GetExpression(filterExpression, calcFilters, removeDimensionsFun: removeDimensionsExpression);
        }

        protected IDaxElement GetRemoveDimensionsExpression()
        {
            // With DIVIDE_TABLE no dimension filter is removed, and the value is evaluated in the
            // caller's filter context.
            if (CalcValue.DivideBy.Type == DivideTypeEnum.DIVIDE_TABLE)
            {
                return null;
            }

            // 这里为了统一，还是从模型中获取。
            var modelColumns =
                Model.Dimensions.Select(x => x.Column).Where(x => !CalcValue.DivideBy.Columns.Any(y => Helper.ColumnExactEqual(x, y)));

            // The LINQ query is lazy; it first runs at this Any() and runs again when exactColumns
            // is materialized below.
            if (modelColumns != null && modelColumns.Any() == false)
            {
                // 按数据建模的说法，对所有列进行操作，等同于不操作。
                // 这个时候直接返回空，等于是绕过了optimize ratio to grandtotal中产生的小bug(筛选条件丢失的bug)。
                return null;
            }

            // Each remaining dimension becomes a column reference whose text comes from
            // ExtraInfoHandler.ColumnHandleExtraInfoText.
            var exactColumns = modelColumns
                .Select(column =>
                {
                    var columnInfo = ExtraInfoHandler.ColumnHandleExtraInfoText(column);
                    return new DaxExpressionElement(JsonDaxExpressionType.Column, columnInfo, null);
                });

            if (exactColumns.Any())
            {
                var removeFiltersFun = new DaxExpressionElement(JsonDaxExpressionType.Function,
                    "REMOVEFILTERS", null);
                // REMOVEFILTERS arguments appear in model dimension order, one per dimension not
                // in the divide-by list.
                Helper.AddRelationAndElements(removeFiltersFun, exactColumns.ToArray());               
                return removeFiltersFun;
            }
            return null;
        }     
    }
}
