/*
 * Holds the names of built-in expression functions as public string constants, and the static
 * constructor collects every public static const field of the class by reflection into one list
 * that Names exposes. Adding a new public const string here adds it to Names with no other change.
 * The cast in the constructor requires every public const in the class to be a string.
 */
namespace GrapeCity.DataModel.SemanticModeling.Extensibility
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    public static class FunctionNames
    {
        /// <summary>
        /// Filled once by the static constructor. Its order is whatever Type.GetFields returns, and
        /// reflection does not promise declaration order.
        /// </summary>
        private static readonly List<string> _names;

        /// <summary>
        /// Reading a const such as FunctionNames.Sum is compiled inline and does not trigger this
        /// constructor. Only access to Names, or to another static member that is not a const,
        /// does.
        /// </summary>
        static FunctionNames()
        {
            // GetValue takes null because the fields are static. The (string) cast throws
            // InvalidCastException if a public const of another type is ever added.
            _names = GetConstants(typeof(FunctionNames)).Select(fieldInfo => (string)fieldInfo.GetValue(null)).ToList();
        }

        /// <summary>
        /// Returns the same list instance on every call, exposed only as a sequence.
        /// </summary>
        public static IEnumerable<string> Names
        {
            get
            {
                return _names;
            }
        }

        public const string Count = "Count";
        public const string CountDistinct = "CountDistinct";
        public const string Max = "Max";
        public const string Min = "Min";
        public const string SqSum = "SqSum";
        public const string Sum = "Sum";
        /// <summary>
        /// The value differs from the field name, so Names contains "Avg" and not "Average".
        /// </summary>
        public const string Average = "Avg";
        public const string StDev = "StDev";
        public const string StDevP = "StDevP";
        public const string Var = "Var";
        public const string VarP = "VarP";

        public const string Aggregate = "Aggregate";
        public const string If = "If";
        public const string In = "In";
        public const string NotIn = "NotIn";
        public const string Switch = "Switch";

        public const string Binary16 = "Binary16";
        public const string Decimal = "Decimal";
        public const string Int = "Int";
        public const string Float = "Float";
        public const string Text = "Text";
        public const string Guid = "Guid";

        public const string DateAdd = "DateAdd";
        public const string DateDiff = "DateDiff";

        public const string Date = "Date";
        public const string DateOnly = "DateOnly";
        public const string DateTime = "DateTime";
        public const string Now = "Now";
        public const string Today = "Today";
        public const string Day = "Day";
        public const string DayOfWeek = "DayOfWeek";
        public const string Week = "Week";
        public const string DayOfYear = "DayOfYear";
        public const string Month = "Month";
        public const string Quarter = "Quarter";
        public const string Year = "Year";
        public const string Hour = "Hour";
        public const string Minute = "Minute";
        public const string Second = "Second";

        public const string And = "And";
        public const string Or = "Or";
        public const string Not = "Not";
        public const string Mod = "Mod";
        public const string Trunc = "Trunc";
        public const string Round = "Round";

        public const string Add = "Add";
        public const string Subtract = "Subtract";
        public const string Multiply = "Multiply";
        public const string Divide = "Divide";
        public const string EqualTo = "EqualTo";
        public const string GreaterThan = "GreaterThan";
        public const string GreaterThanOrEqualTo = "GreaterThanOrEqualTo";
        public const string LessThan = "LessThan";
        public const string LessThanOrEqualTo = "LessThanOrEqualTo";
        public const string NotEqualTo = "NotEqualTo";
        public const string Exponential = "Exponential";
        public const string Negate = "Negate";

        public const string Substring = "Substring";
        public const string Left = "Left";
        public const string Right = "Right";
        public const string Upper = "Upper";
        public const string Lower = "Lower";
        public const string LeftTrim = "LeftTrim";
        public const string RightTrim = "RightTrim";
        public const string Concat = "Concat";
        public const string Find = "Find";
        public const string Length = "Length";
        public const string Replace = "Replace";

        public const string Contains = "Contains";
        public const string DoesNotContain = "DoesNotContain";
        public const string DoesNotBeginWith = "DoesNotBeginWith";
        public const string BeginsWith = "BeginsWith";

        public const string Between = "Between";

        public const string Filter = "Filter";

        public const string GetUserValue = "GetUserValue";
        public const string GetUserValues = "GetUserValues";

        /// <summary>
        /// IsLiteral is true only for const fields. BindingFlags.Public also leaves out the private
        /// _names field.
        /// </summary>
        private static IEnumerable<FieldInfo> GetConstants(System.Type type)
        {
            return type.GetFields(BindingFlags.Public | BindingFlags.Static).Where(field => field.IsLiteral);
        }
    }
}
