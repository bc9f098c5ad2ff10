/*
 * Reads the date-time variation kind stored as a custom property on a semantic-model attribute and
 * maps each kind to a .NET format string. GetDateTimeVariationType is the base lookup,
 * HasFixedFormat builds on it, and GetFormat turns the resulting kind into its format string.
 */
using System;
using GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools;
using GrapeCity.DataModel.SemanticModeling.Definition;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;

namespace GrapeCity.Enterprise.Server.Semantic.Management
{
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "Management", "AttributeExtensions.cs")]
    internal static class AttributeExtensions
    {
        private const string DayFormat = "D";
        private const string MonthFormat = "Y";
        private const string MonthNameFormat = "MMMM";
        private const string YearFormat = "yyyy";
        internal const string QuarterNumberFormat = "#";
        public static DateTimeVariationType? GetDateTimeVariationType(this Attribute attribute)
        {
            // Only an attribute that is a variation of another attribute yields a kind; any other
            // attribute returns null even if it has the property.
            if (attribute.VariationOf == null)
                return null;

            var customProp = attribute.CustomProperties.Find("DateTimeVariationType");
            // A non-string value gives null, but a string that names no enum member makes
            // Enum.Parse throw ArgumentException.
            if (customProp != null && customProp.Value is string value)
                return (DateTimeVariationType)Enum.Parse(typeof(DateTimeVariationType), value);

            return null;
        }
        public static bool HasFixedFormat(this Attribute attribute)
        {
            var variationType = attribute.GetDateTimeVariationType();
            // Both null and Number give false, so only the named variations count as fixed.
            return variationType != null && variationType != DateTimeVariationType.Number;
        }
        public static string GetFormat(this DateTimeVariationType type)
        {
            // Any kind without a case here returns null.
            switch (type)
            {
                case DateTimeVariationType.DayName: return DayFormat;
                case DateTimeVariationType.MonthName: return MonthFormat;
                case DateTimeVariationType.FullMonthName: return MonthNameFormat;
                case DateTimeVariationType.Number: return QuarterNumberFormat;
                case DateTimeVariationType.YearName: return YearFormat;
                default:
                    return null;
            }
        }
    }
}
