/*
 * Dispatches a calculated value, by its CalculationTypeEnum tag, to the matching type-specific DAX
 * builder, either to name the value or to build its expression. The factory holds the shared query
 * context (pivot model, custom attributes, global filter, extension info, logger factory, model
 * context) and passes it unchanged to every builder. A new builder is constructed on every call,
 * and nothing is cached between calls. Name methods turn the builder's name plus a caller-supplied
 * index into either a quoted name or a bracketed column reference. The expression method drops
 * calcFilters for any value whose AfterCalcFilter option is false.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    using GrapeCity.Enterprise.AnalysisService.Facade;
    using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
    using Microsoft.Extensions.Logging;
    using System.Collections;
    using System.Collections.Generic;

    public class CalcValueBuilderFactory
    {
        /// <summary>
        /// The context fields are assigned once in the constructor and are only ever read
        /// afterwards, as constructor arguments for the per-type builders.
        /// </summary>
        private readonly PivotModel _model;
        private readonly List<CustomAttributeExt> _customAttributes;
        private readonly FilterTree _globalFilter;
        private readonly IReadOnlyDictionary<string, object> _extensionInfo;
        private readonly IModelContext _modelContext;
        private readonly ILoggerFactory _loggerFactory;

        public CalcValueBuilderFactory(
            PivotModel model,
            List<CustomAttributeExt> customAttributes,
            FilterTree globalFilter,
            IReadOnlyDictionary<string, object> extensionInfo,
            ILoggerFactory loggerFactory,
            IModelContext modelContext)
        {
            this._model = model;
            this._customAttributes = customAttributes;
            this._globalFilter = globalFilter;
            this._extensionInfo = extensionInfo;
            this._loggerFactory = loggerFactory;
            this._modelContext = modelContext;
        }

        /// <summary>
        /// The name is the builder name with the index appended and then quoted with double quotes;
        /// for a builder name "X" and index 2, QuoteName receives "X2". The index keeps values that
        /// share a builder name apart.
        /// </summary>
        public IDaxElement GetCalcValueName(ICalcValue calcValue, int index)
        {
            var calcValueNameStr = GetCalcValueNameStr(calcValue);
            return new DaxNameElement(JsonDaxNameType.Table_Column_Exact,
                Helper.QuoteName(calcValueNameStr + index.ToString(), "\""), null);
        }

        /// <summary>
        /// Uses the same name string and index as GetCalcValueName, wrapped as "[X2]", so the two
        /// methods give matching declaration and reference forms for one value.
        /// </summary>
        public IDaxElement GetCalcValueNameExpression(ICalcValue calcValue, int index)
        {
            var calcValueNameStr = GetCalcValueNameStr(calcValue);
            return new DaxExpressionElement(JsonDaxExpressionType.Column,
                "[" + calcValueNameStr + index.ToString() + "]", null);
        }

        /// <summary>
        /// A type not listed in the switch leaves name as string.Empty, which is then returned
        /// unchanged.
        /// </summary>
        private string GetCalcValueNameStr(ICalcValue calcValue)
        {
            var name = string.Empty;
            switch (calcValue.Type)
            {
                // Each branch casts with "as", so a value whose Type tag disagrees with its
                // runtime class reaches the builder as null.
                case CalculationTypeEnum.Accumulation:
                    var accBuilder = new CalcValueAccumulationDaxBuilder(calcValue as AccumulationValue, _model,
                        _customAttributes, _globalFilter, _extensionInfo, _loggerFactory, _modelContext);
                    name = accBuilder.GetName();
                    break;
                case CalculationTypeEnum.Aggregation:
                    // The aggregation builder's constructor reads CalcValue.Value, so a mismatched
                    // cast fails already during construction, not at GetName.
                    var aggBuilder = new CalcValueAggregationDaxBuilder(calcValue as AggregationValue, _model,
                        _customAttributes, _globalFilter, _extensionInfo, _loggerFactory, _modelContext);
                    name = aggBuilder.GetName();
                    break;
                case CalculationTypeEnum.Percentage:
                    var percentageBuilder = new CalcValuePercentageDaxBuilder(calcValue as PercentValue, _model,
                        _customAttributes, _globalFilter, _extensionInfo, _loggerFactory, _modelContext);
                    name = percentageBuilder.GetName();
                    break;
                case CalculationTypeEnum.Rank:
                    var rankBuilder = new CalcValueRankDaxBuilder(calcValue as RankValue, _model,
                        _customAttributes, _globalFilter, _extensionInfo, _loggerFactory, _modelContext);
                    name = rankBuilder.GetName();
                    break;
                case CalculationTypeEnum.DateOffset:
                    var dateOffsetBuilder = new CalcValueDateOffsetDaxBuilder(calcValue as DateOffsetValue, _model,
                        _customAttributes, _globalFilter, _extensionInfo, _loggerFactory, _modelContext);
                    // Returns directly instead of breaking; the result is the same as assigning
                    // name and breaking.
                    return dateOffsetBuilder.GetName();                   
                case CalculationTypeEnum.Identity:
                    var identityBuilder = new CalcValueIdentityDaxBuilder(calcValue as IdentityValue, _model,
                        _customAttributes, _globalFilter, _extensionInfo, _loggerFactory, _modelContext);
                    name = identityBuilder.GetName();            
                    break;
            }
            return name;
        }        

        public IDaxElement GetCalcValueExpression(
            ICalcValue calcValue,
            IDaxElement filterExpression,
            IEnumerable<IDaxElement> calcFilters)
        {
            // Stays null for a calculation type not handled by the switch.
            IDaxElement expression = null;
            switch (calcValue.Type)
            {
                case CalculationTypeEnum.Accumulation:
                    // Only the local parameter is reassigned, so the caller's calcFilters are
                    // unchanged. If the cast yields null, reading Options throws before any
                    // builder is created.
                    if (!(calcValue as AccumulationValue).Options.AfterCalcFilter)
                    {
                        calcFilters = null;
                    }
                    var accBuilder = new CalcValueAccumulationDaxBuilder(calcValue as AccumulationValue, _model,
                        _customAttributes, _globalFilter, _extensionInfo, _loggerFactory, _modelContext);
                    expression = accBuilder.GetExpression(filterExpression, calcFilters);
                    break;
                case CalculationTypeEnum.Aggregation:
                    // Aggregation values ignore calculated filters unless AfterCalcFilter is set;
                    // the same rule repeats in every branch below.
                    if (!(calcValue as AggregationValue).Options.AfterCalcFilter)
                    {
                        calcFilters = null;
                    }
                    var aggBuilder = new CalcValueAggregationDaxBuilder(calcValue as AggregationValue, _model,
                        _customAttributes, _globalFilter, _extensionInfo, _loggerFactory, _modelContext);
                    // Default-null arguments on the builder's GetExpression mean a cleared
                    // calcFilters behaves as if none were passed.
                    expression = aggBuilder.GetExpression(filterExpression, calcFilters);
                    break;
                case CalculationTypeEnum.Percentage:
                    if (!(calcValue as PercentValue).Options.AfterCalcFilter)
                    {
                        calcFilters = null;
                    }
                    var percentageDaxBuilder = new CalcValuePercentageDaxBuilder(calcValue as PercentValue, _model,
                        _customAttributes, _globalFilter, _extensionInfo, _loggerFactory, _modelContext);
                    expression = percentageDaxBuilder.GetExpression(filterExpression, calcFilters);
                    break;
                case CalculationTypeEnum.Rank:
                    if (!(calcValue as RankValue).Options.AfterCalcFilter)
                    {
                        calcFilters = null;
                    }
                    var rankDaxBuilder = new CalcValueRankDaxBuilder(calcValue as RankValue, _model,
                        _customAttributes, _globalFilter, _extensionInfo, _loggerFactory, _modelContext);
                    expression = rankDaxBuilder.GetExpression(filterExpression, calcFilters);
                    break;
                case CalculationTypeEnum.DateOffset:
                    // Date-offset values follow the same filter rule, though their builder passes
                    // calcFilters to both the current and the offset expressions.
                    if (!(calcValue as DateOffsetValue).Options.AfterCalcFilter)
                    {
                        calcFilters = null;
                    }
                    var dateOffsetDaxBuilder = new CalcValueDateOffsetDaxBuilder(calcValue as DateOffsetValue, _model,
                        _customAttributes, _globalFilter, _extensionInfo, _loggerFactory, _modelContext);
                    expression = dateOffsetDaxBuilder.GetExpression(filterExpression, calcFilters);
                    break;
                case CalculationTypeEnum.Identity:
                    if (!(calcValue as IdentityValue).Options.AfterCalcFilter)
                    {
                        calcFilters = null;
                    }
                    var identityDaxBuilder = new CalcValueIdentityDaxBuilder(calcValue as IdentityValue, _model,
                        _customAttributes, _globalFilter, _extensionInfo, _loggerFactory, _modelContext);
                    expression = identityDaxBuilder.GetExpression(filterExpression, calcFilters);
                    break;
            }
            return expression;
        }
    }
}
