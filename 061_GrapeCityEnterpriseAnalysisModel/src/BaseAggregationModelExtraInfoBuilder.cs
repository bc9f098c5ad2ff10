/*
 * Prepares an aggregation model for a query engine by changing it in place and collecting extra
 * settings for the engine. AdjustAggregationModel first calls ReBuild, which walks tables, pivots
 * and the top-level filter tree and sends dimensions, values, calc values and calc filters through
 * virtual hooks. It then copies the caller's configs, plus any converted custom attributes, into a
 * new dictionary. Subclasses override the hooks and can read side settings stored earlier with
 * AddOtherInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    public class BaseAggregationModelExtraInfoBuilder
    {
        protected readonly ILoggerFactory _loggerFactory;
        /// <summary>
        /// Side settings for subclasses, filled by AddOtherInfo; they must be added before
        /// AdjustAggregationModel runs to affect the rebuild, and they are not copied into the
        /// returned extras.
        /// </summary>
        protected Dictionary<string,object> _innerDict = new Dictionary<string,object>();
        public BaseAggregationModelExtraInfoBuilder()
        {

        }

        /// <summary>
        /// Uses Dictionary.Add, so adding the same name twice throws ArgumentException.
        /// </summary>
        public void AddOtherInfo(string name,object value)
        {
            _innerDict.Add(name, value);
        }
        public (AggregationModel aggregationModel, Dictionary<string,object>? extras) AdjustAggregationModel(AggregationModel aggregationModel, IReadOnlyDictionary<string,object> extensiveConfigs)
        {
            // ReBuild changes aggregationModel itself and returns that same instance, so the
            // caller's model is altered too.
            var newAggregationModel = ReBuild(aggregationModel);
            var dict = new Dictionary<string, object>();

            //Add extensiveConfigs so it can be passed to underlaying engine so it can pass params, such as TranslateToSQLServerSyntax to underlaying SQLServer csengine.
            if (extensiveConfigs != null)
            {
                foreach (var kv in extensiveConfigs)
                {
                    dict.Add(kv.Key, kv.Value);
                }
            }

            // When custom attributes exist, extensiveConfigs must not already hold the key
            // CustomAttributeExt, because Add throws on a duplicate key.
            if (aggregationModel.CustomAttributes?.Any() == true)
            {
                
                dict.Add("CustomAttributeExt", CreateCustomAttributeExts(aggregationModel.CustomAttributes));
            }
            return (newAggregationModel, dict);
        }

        public AggregationModel ReBuild(AggregationModel model)
        {
            // Null collections stay null through ?.; non-null ones are replaced by new arrays
            // holding the same, now rewritten, elements.
            model.Tables = model.Tables?.Select(RebuildRawModel).ToArray();
            model.Pivots = model.Pivots?.Select(RebuildPivotModel).ToArray();
            model.Filters = RebuildFilter(model.Filters);
            return model;
        }

        private RawModel RebuildRawModel(RawModel rawModel)
        {
            rawModel.Dimensions = rawModel.Dimensions?.Select(RebuildDimension).ToArray();
            rawModel.Filters = RebuildFilter(rawModel.Filters);
            return rawModel;
        }

        private PivotModel RebuildPivotModel(PivotModel pivotModel)
        {
            pivotModel.Dimensions = pivotModel.Dimensions?.Select(RebuildDimension).ToArray();
            pivotModel.Values = pivotModel.Values?.Select(RebuildValue).ToArray();
            pivotModel.Filters = RebuildFilter(pivotModel.Filters);

            pivotModel.CalcValues = pivotModel.CalcValues?.Select(RebuildCalcValue).ToArray();
            pivotModel.CalcFilters = pivotModel.CalcFilters?.Select(RebuildCalcFilter).ToArray();
            return pivotModel;
        }
        private Dimension RebuildDimension(Dimension dimension)
        {
            // Column is rewritten before OrderBy, so an override of RebuildColumn runs first for
            // each dimension.
            dimension.Column = RebuildColumn(dimension.Column);
            dimension.OrderBy = RebuildOrderBy(dimension.OrderBy);
            return dimension;
        }
        /// <summary>
        /// The base column hook only replaces reserved characters in the table and column names,
        /// e.g. "Sales.Amt" becomes "Sales_Amt".
        /// </summary>
        protected virtual Column RebuildColumn(Column column)
        {
            ColumnExtension.ProcessColumn(column);
            return column;
        }
        protected virtual IOrderBy RebuildOrderBy(IOrderBy orderby)
        {
            OrderbyExtension.ProcessColumn(orderby);
            return orderby;
        }
        /// <summary>
        /// Filters are not routed through the virtual hooks, so subclasses cannot change them; the
        /// single action, handed to the tree's ActionLoop, renames each column of a Filter it
        /// receives.
        /// </summary>
        private FilterTree RebuildFilter(FilterTree filter)
        {
            var actions = new List<Action<Filter>>()
            {
                (x) =>
                {
                    for(var i = 0; i < x.Columns.Length;i++)
                    {
                        x.Columns[i].TableName = ExtensionHelper.TrimReservedKeywordsForWaxEngine(x.Columns[i].TableName);
                        x.Columns[i].ColumnId = ExtensionHelper.TrimReservedKeywordsForWaxEngine(x.Columns[i].ColumnId);
                    }
                }
            };
            filter.ActionLoop(actions);
            return filter;
        }
        public virtual List<CustomAttributeExt> CreateCustomAttributeExts(CustomAttribute[] customAttributes)
        {
            // The whole attribute array is passed to every conversion, so each definition is
            // parsed against the full list.
            return customAttributes.Select(x =>
            {
                var customAttributeExt = x.CreateCustomAttributeExt(customAttributes.ToList());

                return customAttributeExt;
            }).ToList();
        }
        protected virtual ICalcValue RebuildCalcValue(ICalcValue calcValue)
        {
            calcValue.ProcessColumn();
            return calcValue;
        }

        protected virtual ICalcFilter RebuildCalcFilter(ICalcFilter calcFilter)
        {
            calcFilter.ProcessColumn();
            return calcFilter;
        }
        public virtual Value RebuildValue(Value value)
        {
            value.ProcessColumn();
            return value;
        }
    }
}
