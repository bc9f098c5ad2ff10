/*
 * Builds DAX that compares a value with its date-offset counterpart. Both operands come from a
 * ValueDaxBuilderSummarize over the same base value, and only the second receives the
 * DateOffsetValue itself. The Method option then chooses how to combine them: the offset value
 * alone, a DIVIDE, a subtraction, or a DIVIDE of the difference by the offset value. For example,
 * with current 120 and offset 100, these give 100, 1.2, 20 and 0.2 respectively.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    using GrapeCity.Enterprise.AnalysisService.Facade;
    using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
    using System;
    using System.Collections.Generic;
    using Microsoft.Extensions.Logging;

    internal class CalcValueDateOffsetDaxBuilder : CalcValueBase
    {
        public DateOffsetValue CalcValue { get; set; }

        public CalcValueDateOffsetDaxBuilder(
            DateOffsetValue calcValue,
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

            // The suffix is "<Method>___<Type>", so two date-offset values on the same base value
            // differ in name only by their method.
            return Helper.CreateFullName(Helper.ConvertComputationalValueToValue(CalcValue.Value),
                    string.Format("{0}{1}{2}", 
                        CalcValue.Options.Method, "___", CalcValue.Type));
        }

        public IDaxElement GetExpression(IDaxElement filterExpression = null, IEnumerable<IDaxElement> calcFilters = null)
        {
            IDaxElement result = null;
            // Both operands and both combinators are built up front, even when the chosen method
            // uses only one of them.
            var normalExp = GetNormalExp(filterExpression, calcFilters);
            var dateOffsetExp = GetDateOffsetExp(filterExpression, calcFilters);
            var divideFun = new DaxExpressionElement(JsonDaxExpressionType.Function, "DIVIDE", null);
            var minusExp = new DaxExpressionElement(JsonDaxExpressionType.BinaryOperator, "-", null);
            // The subtraction is wired before the switch. In PERCENT_OF_PERIOD the same
            // dateOffsetExp instance is therefore attached both under the minus and as the DIVIDE
            // denominator.
            Helper.AddRelationAndElements(minusExp, normalExp, dateOffsetExp);
            // A Method outside these four cases leaves result null.
            switch (GetDateCalculationType())
            {
                case DateCalculationTypeEnum.NONE:
                    result = dateOffsetExp;
                    break;
                case DateCalculationTypeEnum.CHANGE_PERCENTAGE:
                    // Numerator is the current value and denominator the offset value; DIVIDE
                    // returns blank rather than an error when the offset value is zero or blank.
                    Helper.AddRelationAndElements(divideFun, normalExp, dateOffsetExp);
                    result = divideFun;
                    break;
                case DateCalculationTypeEnum.CHANGE_VALUE:
                    result = minusExp;
                    break;
                case DateCalculationTypeEnum.PERCENT_OF_PERIOD:
                    // (current - offset) / offset, for example (120 - 100) / 100 = 0.2.
                    Helper.AddRelationAndElements(divideFun, minusExp, dateOffsetExp);
                    result = divideFun;
                    break;
            }           
            
            return result;
        }

        private IDaxElement GetNormalExp(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters)
        {
            var valueDax = new ValueDaxBuilderSummarize(
                Helper.ConvertComputationalValueToValue(CalcValue.Value),
                Model, CustomAttributes, GlobalFilter, ExtensionInfo, LoggerFactory, ModelContext);
            return valueDax.GetExpression(filterExpression, calcFilters);
        }

        private IDaxElement GetDateOffsetExp(IDaxElement filterExpression, IEnumerable<IDaxElement> calcFilters)
        {
            var valueDax = new ValueDaxBuilderSummarize(
                Helper.ConvertComputationalValueToValue(CalcValue.Value),
                Model, CustomAttributes, GlobalFilter, ExtensionInfo, LoggerFactory, ModelContext);
            // Identical to GetNormalExp except for the dateOffset argument, which is what shifts
            // this operand in time.
            return valueDax.GetExpression(filterExpression, calcFilters, dateOffset: CalcValue);
        }

        private DateCalculationTypeEnum GetDateCalculationType()
        {
            return CalcValue.Options.Method;
        }
    }
}
