namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions
{
    using System;
    using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;

    /// <summary>
    /// Replaces NULL on both sides of a field comparison (mField and jField) by the same stand-in
    /// value of the field's type, so that two nulls compare equal.
    /// </summary>
    public class NullValueConverter
    {
        protected readonly FunctionFormatter _functionFormatter;

        public NullValueConverter(FunctionFormatter functionFormatter)
        {
            _functionFormatter = functionFormatter;
        }

        public virtual (string mField, string jField) FormatNullableFields(DataType dataType, Type typeCode, string mField, string jField)
        {
            string replacement;
            switch (dataType)
            {
                case DataType.Integer:
                case DataType.Float:
                case DataType.Decimal:
                    replacement = long.MinValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case DataType.Boolean:
                    return (mField, jField);
                case DataType.DateTime:
                    replacement = _functionFormatter.FormatDate("1", "1", "1");
                    break;
                default:
                    replacement = "'" + Guid.NewGuid().ToString("N") + "'";
                    break;
            }
            return (FormatNullableFields(replacement, mField), FormatNullableFields(replacement, jField));
        }

        protected string FormatNullableFields(string replacement, string field)
        {
            return string.Format("COALESCE({0}, {1})", field, replacement);
        }
    }
}
