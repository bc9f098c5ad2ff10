/*
 * Holds shared literals for the query engine: prefixes for naming raw-table, pivot-table and
 * global parameters, text for comparison and arithmetic operators, and integer codes for window
 * frame bounds.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine
{
    public class Constants
    {
        public const int TenThousandAndOne = 10001;
        public const string RawTableLocalParameterPrefix = "RLP";
        public const string PivotTableLocalParameterPrefix = "PLP";
        /// <summary>
        /// JsonQueryModelBuilder.ParseGolbalFilter passes GlobalParameterPrefix as
        /// CommonParameters.Prefix.
        /// </summary>
        public const string GlobalParameterPrefix = "GP";
        public const string EQUAL = "=";
        public const string NOT_EQUAL = "<>";
        public const string GREATER = ">";
        public const string GREATER_EQUAL = ">=";
        public const string LESS = "<";
        public const string LESS_EQUAL = "<=";
        public const int PRECEDING = 3;
        public const int FOLLOWING = 4;
        public const int UNBOUNDED_PRECEDING = 1;
        public const int CURRENT_ROW = 0;
        public const string Add = "+";
        public const string Subtract = "-";
        public const string Multiply = "*";
        public const string Divide = "/";
    }
}
