/*
 * Adds derived attributes, called variations, to a visible attribute according to its data type.
 * Dates get calendar groupings plus min and max, while Int, Long and Double get sum, average, min
 * and max. Each variation is a new nullable attribute whose expression is built from the
 * original's reference and whose name follows the pattern "Function of Base". Aggregate variations
 * are built by Variate and then marked as aggregates, sorted descending, with drillthrough
 * enabled. Date groupings also carry a DateTimeVariationType custom property.
 */
using System;
using System.Collections.Generic;

using GrapeCity.DataModel.SemanticModeling.Definition;

using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
    public sealed class VariationGenerator : AttributeTool
    {
        /// <summary>
        /// Key of the custom property that records which DateTimeVariationType a date variation
        /// represents.
        /// </summary>
        private const string DateTimeVariationTypeProperty = "DateTimeVariationType";

        protected override void Run(Attribute attribute)
        {
            if (attribute.Hidden)
            {
                return;
            }

            CreateVariations(attribute);
        }

        private static void CreateVariations(Attribute attribute)
        {
            // Only Date, Int, Long and Double reach a factory; any other type falls through the
            // switch and gets no variations.
            switch (attribute.DataType)
            {
                case DataType.Date:
                    attribute.Variations.AddRange(CreateDateTimeVariations(attribute));
                    break;

                case DataType.Int:
                case DataType.Long:
                case DataType.Double:
                    attribute.Variations.AddRange(CreateNumericVariations(attribute));
                    break;
            }
        }

        #region Numeric variations

        /// <summary>
        /// Sum, Min and Max keep the attribute's own type, while Avg is always Double, so even an
        /// Int attribute's average is typed Double.
        /// </summary>
        private static IEnumerable<Attribute> CreateNumericVariations(Attribute attribute)
        {
            switch (attribute.DataType)
            {
                case DataType.Int:
                    return new List<Attribute>
                    {
                        Aggregate(attribute, "Sum", attribute.Reference().Sum(), DataType.Int),
                        Aggregate(attribute, "Avg", attribute.Reference().Average(), DataType.Double),
                        Aggregate(attribute, "Min", attribute.Reference().Min(), DataType.Int),
                        Aggregate(attribute, "Max", attribute.Reference().Max(), DataType.Int),
                    };
                case DataType.Long:
                    return new List<Attribute>
                    {
                        Aggregate(attribute, "Sum", attribute.Reference().Sum(), DataType.Long),
                        Aggregate(attribute, "Avg", attribute.Reference().Average(), DataType.Double),
                        Aggregate(attribute, "Min", attribute.Reference().Min(), DataType.Long),
                        Aggregate(attribute, "Max", attribute.Reference().Max(), DataType.Long),
                    };
                case DataType.Double:
                    return new List<Attribute>
                    {
                        Aggregate(attribute, "Sum", attribute.Reference().Sum(), DataType.Double),
                        Aggregate(attribute, "Avg", attribute.Reference().Average(), DataType.Double),
                        Aggregate(attribute, "Min", attribute.Reference().Min(), DataType.Double),
                        Aggregate(attribute, "Max", attribute.Reference().Max(), DataType.Double),
                    };
                // CreateVariations only sends Int, Long and Double here; any other type throws.
                default:
                    throw new InvalidOperationException("The specified attribute is not of proper type.");
            }
        }

        #endregion

        #region DateTime variations

        private static IEnumerable<Attribute> CreateDateTimeVariations(Attribute attribute)
        {
            if (attribute.DataType != DataType.Date)
            {
                throw new InvalidOperationException("The specified attribute is not of proper type.");
            }

            var expressionDates = attribute.Reference().DateOnly();
            // Adds 1 − Day days and keeps the date part, so 15 March maps to 1 March and every
            // date in a month shares one Month value.
            var expressionFirstDayOfMonth = attribute.Reference().DateAdd(DatePart.Day, attribute.Reference().Day().Negate().Add(1)).DateOnly();
            // Builds a date from the literal year 1970, the attribute's month and day 1, so dates
            // in the same month of different years share one MonthName value.
            var expressionFirstDayOfYear = ExpressionExtensions.Date(ExpressionExtensions.Literal(1970), attribute.Reference().Month(), 1);
            var expressionQuarter = attribute.Reference().Quarter();
            // Subtracts DayOfYear − 1 days, so any date maps to 1 January of its year; this
            // expression feeds the Year variation.
            var expressionFirstDayOfQuarter = attribute.Reference().DateAdd(DatePart.Day, attribute.Reference().DayOfYear().Negate().Add(1)).DateOnly();
            // Month and Year keep Both only when the source uses Both and otherwise use Values.
            // Day copies the source's selection unchanged, and MonthName and QuarterNumber always
            // use Both.
            var selection = attribute.ValueSelection == ValueSelection.Both ? ValueSelection.Both : ValueSelection.Values;

            return new List<Attribute>
            {
                Variate(attribute, "Day", expressionDates, DataType.Date, "D", DateTimeVariationType.Day, attribute.ValueSelection),
                Variate(attribute, "Month", expressionFirstDayOfMonth, DataType.Date, "M", DateTimeVariationType.Month, selection),
                Variate(attribute, "MonthName", expressionFirstDayOfYear, DataType.Date, "MMMM", DateTimeVariationType.MonthName, ValueSelection.Both),
                Variate(attribute, "QuarterNumber", expressionQuarter, DataType.Int, "#", DateTimeVariationType.QuarterNumber, ValueSelection.Both),
                Variate(attribute, "Year", expressionFirstDayOfQuarter, DataType.Date, "yyyy", DateTimeVariationType.Year, selection),
                Aggregate(attribute, "Min", attribute.Reference().Min(), DataType.Date, "d"),
                Aggregate(attribute, "Max", attribute.Reference().Max(), DataType.Date, "d"),
            };
        }

        #region Variation factories

        /// <summary>
        /// Uses the source attribute's format; the date Min and Max use the overload below with
        /// format "d" instead.
        /// </summary>
        private static Attribute Aggregate(Attribute attribute, string name, Expression expression, DataType dataType)
        {
            return Aggregate(attribute, name, expression, dataType, attribute.Format);
        }

        private static Attribute Aggregate(Attribute attribute, string name, Expression expression, DataType dataType, string format)
        {
            var variation = Variate(attribute, name, expression, dataType, format);

            // These three flags are what set an aggregate variation apart from a plain one built
            // by Variate.
            variation.IsAggregate = true;
            variation.SortDirection = SortDirection.Descending;
            variation.EnableDrillthrough = true;

            return variation;
        }

        /// <summary>
        /// New attributes are always nullable and take nothing from the source except its name,
        /// which becomes the base of the variation name.
        /// </summary>
        private static Attribute Variate(Attribute attribute, string name, Expression expression, DataType dataType, string format)
        {
            var variation = new Attribute();

            variation.Name = ProvideVariationName(attribute.Name, name);
            variation.Nullable = true;
            variation.Expression = expression;
            variation.DataType = dataType;
            variation.Format = format;

            return variation;
        }

        /// <summary>
        /// Same as the plain Variate, plus a value selection and a DateTimeVariationType custom
        /// property stored as the enum's name string.
        /// </summary>
        private static Attribute Variate(Attribute attribute, string name, Expression expression, DataType dataType, string format, DateTimeVariationType type, ValueSelection valueSelection)
        {
            var variation = new Attribute();

            variation.Name = ProvideVariationName(attribute.Name, name);
            variation.Nullable = true;
            variation.Expression = expression;
            variation.DataType = dataType;
            variation.Format = format;
            variation.ValueSelection = valueSelection;
            variation.CustomProperties.Add(new CustomProperty(DateTimeVariationTypeProperty, type.ToString()));

            return variation;
        }

        #endregion

        private static string ProvideVariationName(string baseName, string functionName)
        {
            // The function name comes first, so base "Price" with "Sum" gives "Sum of Price".
            return string.Format("{1} of {0}", baseName, functionName);
        }

        #endregion
    }
}
