/*
 * For JSON columns, rewrites both field expressions before they go to the base class's
 * two-argument null formatting. Every other data type goes to the base implementation unchanged.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;

namespace GrapeCity.Enterprise.AnalysisModel.ProviderInfo.Oracle
{
    public class OracleNullValueConverter : NullValueConverter
    {
        private readonly string _stringLength = "4000";

        public OracleNullValueConverter(FunctionFormatter functionFormatter) : base(functionFormatter)
        {

        }

        public override (string mField, string jField) FormatNullableFields(DataType dataType, Type typeCode, string mField, string jField)
        {
            if (dataType == DataType.JSON)
            {
                // A new quoted GUID literal is made on each call, and the same literal is passed
                // with both fields.
                var randomGuid = "'" + Guid.NewGuid().ToString("N") + "'";
                // Both sides are first turned into text through the function formatter, with a
                // length of 4000.
                mField = _functionFormatter.FormatText(mField, _stringLength);
                jField = _functionFormatter.FormatText(jField, _stringLength);
                return (FormatNullableFields(randomGuid, mField), FormatNullableFields(randomGuid, jField));
            }

            return base.FormatNullableFields(dataType, typeCode, mField, jField);
        }
    }
}
