/*
 * Adds Chinese sort-column handling to the base extra-info handler for the MonetDB provider. Both
 * overrides check the column for a USE_CN_SORT_COLUMN action. They then take the attribute whose
 * category is IMPLICIT_COLUMN and sub-category is CN_SORT_COLUMN, and refer to it as
 * 'Table'[Column]. When selecting, that reference is added to the base element; when ordering, it
 * replaces the base element.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    /// <summary>
    /// MonetDB特殊数据源下，需要特殊处理的逻辑
    /// </summary>
    internal class MonetDBExtraHandler :BaseExtraHandler
    {
        public MonetDBExtraHandler(IReadOnlyDictionary<string, object> extensionInfo,
                                   List<CustomAttributeExt> customAttributes,
                                   FilterTree globalFilter,
                                   PivotModel pivotModel,
                                   ILoggerFactory loggerFactory,
                                   IModelContext modelContext)
            :base(extensionInfo, customAttributes,globalFilter, pivotModel,loggerFactory, modelContext)
        {
        }

        public override IDaxElement CreateSelectAttributesOrSelectColumns(string targeTableName, Column column)
        {
            // The base element is always built. The == true test below treats a missing
            // ExtraInformation or action list as no action, which leaves the element unchanged.
            var daxex = base.CreateSelectAttributesOrSelectColumns(targeTableName, column);
            //是否使用中文排序列
            if(column.ExtraInformation?.ExtraActionInfo?.Any(x => x.ActionContent.Equals("USE_CN_SORT_COLUMN")) == true)
            {
                var cnSortColumnInfo = column.ExtraInformation?.ExtraAttributeInfo
                                                              .FirstOrDefault(x => x.CategoryType.Equals("IMPLICIT_COLUMN") && x.SubCategoryType.Equals("CN_SORT_COLUMN"));

                // For an attribute with TableName Sales and ColumnName NameCN, the text is
                // 'Sales'[NameCN], typed as a table column.
                var dax = new DaxExpressionElement(JsonDaxExpressionType.Table_Column, $"'{cnSortColumnInfo?.TableName}'[{cnSortColumnInfo?.ColumnName}]");
                Helper.AddRelationAndElements(daxex, dax);
            }
            return daxex;
        }

        /// <summary>
        /// useCNSort must be true as well as the action being present. Otherwise the base behaviour
        /// is used, even for columns that carry the action.
        /// </summary>
        public override IDaxElement ColumnHandleExtraInfoExpressionElementOnlyName(Column column, bool isASC = true, bool useCNSort = false)
        {
            //是否使用中文排序列
            if(useCNSort && column.ExtraInformation?.ExtraActionInfo?.Any(x => x.ActionContent.Equals("USE_CN_SORT_COLUMN")) == true)
            {
                var cnSortColumnInfo = column.ExtraInformation?.ExtraAttributeInfo
                                              .FirstOrDefault(x => x.CategoryType.Equals("IMPLICIT_COLUMN") && x.SubCategoryType.Equals("CN_SORT_COLUMN"));
                // Returns a new attribute element that carries the sort direction, in place of the
                // element for the column's own name.
                return Helper.CreateAttributeDaxExpressionElement($"'{cnSortColumnInfo?.TableName}'[{cnSortColumnInfo?.ColumnName}]", isASC);
            }
            
            return base.ColumnHandleExtraInfoExpressionElementOnlyName(column, isASC, useCNSort);
        }
    }
}
