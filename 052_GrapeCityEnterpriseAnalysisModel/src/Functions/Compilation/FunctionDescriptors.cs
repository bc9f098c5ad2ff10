using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Definition;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation
{
    /// <summary>
    /// The descriptors of the functions a structured query may call: name, description,
    /// category, whether it aggregates, and the data types of its result and arguments.
    /// </summary>
    internal static class FunctionDescriptors
    {
        private const DataType Numeric = DataType.Number;
        private const DataType Orderable = DataType.Number | DataType.DateTime | DataType.String;
        private const DataType AnyValue = DataType.All;
        private const DataType Countable = AnyValue | DataType.EntityKey;

        public static readonly FunctionDescriptor Count = new FunctionDescriptor(
            FunctionNames.Count, FunctionDescriptions.Count, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(Countable, true, false));

        public static readonly FunctionDescriptor CountDistinct = new FunctionDescriptor(
            FunctionNames.CountDistinct, FunctionDescriptions.CountDistinct, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(Countable, true, false));

        public static readonly FunctionDescriptor Max = new FunctionDescriptor(
            FunctionNames.Max, FunctionDescriptions.Max, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(Orderable, true, false),
                new ArgumentDescriptor(Orderable, true, false));

        public static readonly FunctionDescriptor Min = new FunctionDescriptor(
            FunctionNames.Min, FunctionDescriptions.Min, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(Orderable, true, false),
                new ArgumentDescriptor(Orderable, true, false));

        public static readonly FunctionDescriptor SqSum = new FunctionDescriptor(
            FunctionNames.SqSum, FunctionDescriptions.SqSum, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(Numeric, true, false),
                new ArgumentDescriptor(Numeric, true, false));

        public static readonly FunctionDescriptor Sum = new FunctionDescriptor(
            FunctionNames.Sum, FunctionDescriptions.Sum, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(Numeric, true, false),
                new ArgumentDescriptor(Numeric, true, false));

        public static readonly FunctionDescriptor Average = new FunctionDescriptor(
            FunctionNames.Average, FunctionDescriptions.Average, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(Numeric, true, false),
                new ArgumentDescriptor(Numeric, true, false));

        public static readonly FunctionDescriptor StDev = new FunctionDescriptor(
            FunctionNames.StDev, FunctionDescriptions.StDev, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(DataType.Float, true, false),
                new ArgumentDescriptor(Numeric, true, false));

        public static readonly FunctionDescriptor StDevP = new FunctionDescriptor(
            FunctionNames.StDevP, FunctionDescriptions.StDevP, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(DataType.Float, true, false),
                new ArgumentDescriptor(Numeric, true, false));

        public static readonly FunctionDescriptor Var = new FunctionDescriptor(
            FunctionNames.Var, FunctionDescriptions.Var, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(DataType.Float, true, false),
                new ArgumentDescriptor(Numeric, true, false));

        public static readonly FunctionDescriptor VarP = new FunctionDescriptor(
            FunctionNames.VarP, FunctionDescriptions.VarP, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(DataType.Float, true, false),
                new ArgumentDescriptor(Numeric, true, false));

        public static readonly FunctionDescriptor Aggregate = new FunctionDescriptor(
            FunctionNames.Aggregate, FunctionDescriptions.Aggregate, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(AnyValue, true, false),
                new ArgumentDescriptor(AnyValue, true, false));

        public static readonly FunctionDescriptor If = new FunctionDescriptor(
            FunctionNames.If, FunctionDescriptions.If, FunctionCategories.Conditional, false,
                new ArgumentDescriptor(AnyValue, true, false),
                new ArgumentDescriptor(DataType.Boolean, true, false),
                new ArgumentDescriptor(AnyValue, true, false),
                new ArgumentDescriptor(AnyValue, true, false));

        public static readonly FunctionDescriptor In = new FunctionDescriptor(
            FunctionNames.In, FunctionDescriptions.In, FunctionCategories.Conditional, false,
                new ArgumentDescriptor(DataType.Boolean, true, false),
                new ArgumentDescriptor(AnyValue, true, true),
                new ArgumentDescriptor(AnyValue, true, false));

        public static readonly FunctionDescriptor NotIn = new FunctionDescriptor(
            FunctionNames.NotIn, FunctionDescriptions.NotIn, FunctionCategories.Conditional, false,
                new ArgumentDescriptor(DataType.Boolean, true, false),
                new ArgumentDescriptor(AnyValue, true, true),
                new ArgumentDescriptor(AnyValue, true, false));

        public static readonly FunctionDescriptor Switch = new FunctionDescriptor(
            FunctionNames.Switch, FunctionDescriptions.Switch, FunctionCategories.Conditional, false,
                new ArgumentDescriptor(AnyValue, true, false),
                new ArgumentDescriptor(DataType.Boolean, true, false),
                new ArgumentDescriptor(AnyValue, true, false));

        public static readonly FunctionDescriptor Binary16 = new FunctionDescriptor(
            FunctionNames.Binary16, FunctionDescriptions.Binary16, FunctionCategories.Conversion, false,
                new ArgumentDescriptor(DataType.Binary, true, false),
                new ArgumentDescriptor(DataType.String, true, false));

        public static readonly FunctionDescriptor Decimal = new FunctionDescriptor(
            FunctionNames.Decimal, FunctionDescriptions.Decimal, FunctionCategories.Conversion, false,
                new ArgumentDescriptor(DataType.Decimal, true, false),
                new ArgumentDescriptor(AnyValue, true, false));

        public static readonly FunctionDescriptor Float = new FunctionDescriptor(
            FunctionNames.Float, FunctionDescriptions.Float, FunctionCategories.Conversion, false,
                new ArgumentDescriptor(DataType.Float, true, false),
                new ArgumentDescriptor(AnyValue, true, false));

        public static readonly FunctionDescriptor Int = new FunctionDescriptor(
            FunctionNames.Int, FunctionDescriptions.Int, FunctionCategories.Conversion, false,
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(AnyValue, true, false));

        public static readonly FunctionDescriptor Text = new FunctionDescriptor(
            FunctionNames.Text, FunctionDescriptions.Text, FunctionCategories.Conversion, false,
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(AnyValue, true, false));

        public static readonly FunctionDescriptor DateAdd = new FunctionDescriptor(
            FunctionNames.DateAdd, FunctionDescriptions.DateAdd, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.DateTime, true, false),
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(DataType.DateTime, true, false));

        public static readonly FunctionDescriptor DateDiff = new FunctionDescriptor(
            FunctionNames.DateDiff, FunctionDescriptions.DateDiff, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(DataType.DateTime, true, false),
                new ArgumentDescriptor(DataType.DateTime, true, false));

        public static readonly FunctionDescriptor Date = new FunctionDescriptor(
            FunctionNames.Date, FunctionDescriptions.Date, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.DateTime, true, false),
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(DataType.Integer, true, false));

        public static readonly FunctionDescriptor DateOnly = new FunctionDescriptor(
            FunctionNames.DateOnly, FunctionDescriptions.DateOnly, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.DateTime, true, false),
                new ArgumentDescriptor(DataType.DateTime, true, false));

        public static readonly FunctionDescriptor DateTime = new FunctionDescriptor(
            FunctionNames.DateTime, FunctionDescriptions.DateTime, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.DateTime, true, false),
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(DataType.Integer, true, false));

        public static readonly FunctionDescriptor Now = new FunctionDescriptor(
            FunctionNames.Now, FunctionDescriptions.Now, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.DateTime, true, false));

        public static readonly FunctionDescriptor Today = new FunctionDescriptor(
            FunctionNames.Today, FunctionDescriptions.Today, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.DateTime, true, false));

        public static readonly FunctionDescriptor Day = new FunctionDescriptor(
            FunctionNames.Day, FunctionDescriptions.Day, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(DataType.DateTime, true, false));

        public static readonly FunctionDescriptor DayOfWeek = new FunctionDescriptor(
            FunctionNames.DayOfWeek, FunctionDescriptions.DayOfWeek, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(DataType.DateTime, true, false));

        public static readonly FunctionDescriptor DayOfYear = new FunctionDescriptor(
            FunctionNames.DayOfYear, FunctionDescriptions.DayOfYear, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(DataType.DateTime, true, false));

        public static readonly FunctionDescriptor Hour = new FunctionDescriptor(
            FunctionNames.Hour, FunctionDescriptions.Hour, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(DataType.DateTime, true, false));

        public static readonly FunctionDescriptor Minute = new FunctionDescriptor(
            FunctionNames.Minute, FunctionDescriptions.Minute, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(DataType.DateTime, true, false));

        public static readonly FunctionDescriptor Month = new FunctionDescriptor(
            FunctionNames.Month, FunctionDescriptions.Month, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(DataType.DateTime, true, false));

        public static readonly FunctionDescriptor Quarter = new FunctionDescriptor(
            FunctionNames.Quarter, FunctionDescriptions.Quarter, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(DataType.DateTime, true, false));

        public static readonly FunctionDescriptor Second = new FunctionDescriptor(
            FunctionNames.Second, FunctionDescriptions.Second, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(DataType.DateTime, true, false));

        public static readonly FunctionDescriptor Week = new FunctionDescriptor(
            FunctionNames.Week, FunctionDescriptions.Week, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(DataType.DateTime, true, false),
                new ArgumentDescriptor(DataType.Integer, true, false));

        public static readonly FunctionDescriptor Year = new FunctionDescriptor(
            FunctionNames.Year, FunctionDescriptions.Year, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(DataType.DateTime, true, false));

        public static readonly FunctionDescriptor And = new FunctionDescriptor(
            FunctionNames.And, FunctionDescriptions.And, FunctionCategories.Logical, false,
                new ArgumentDescriptor(DataType.Boolean, true, false),
                new ArgumentDescriptor(DataType.Boolean, true, false),
                new ArgumentDescriptor(DataType.Boolean, true, false));

        public static readonly FunctionDescriptor Or = new FunctionDescriptor(
            FunctionNames.Or, FunctionDescriptions.Or, FunctionCategories.Logical, false,
                new ArgumentDescriptor(DataType.Boolean, true, false),
                new ArgumentDescriptor(DataType.Boolean, true, false),
                new ArgumentDescriptor(DataType.Boolean, true, false));

        public static readonly FunctionDescriptor Not = new FunctionDescriptor(
            FunctionNames.Not, FunctionDescriptions.Not, FunctionCategories.Logical, false,
                new ArgumentDescriptor(DataType.Boolean, true, false),
                new ArgumentDescriptor(DataType.Boolean, true, false));

        public static readonly FunctionDescriptor Mod = new FunctionDescriptor(
            FunctionNames.Mod, FunctionDescriptions.Mod, FunctionCategories.Math, false,
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(DataType.Integer, true, false));

        public static readonly FunctionDescriptor Trunc = new FunctionDescriptor(
            FunctionNames.Trunc, FunctionDescriptions.Trunc, FunctionCategories.Math, false,
                new ArgumentDescriptor(Numeric, true, false),
                new ArgumentDescriptor(Numeric, true, false),
                new ArgumentDescriptor(DataType.Integer, true, false));

        public static readonly FunctionDescriptor Round = new FunctionDescriptor(
            FunctionNames.Round, FunctionDescriptions.Round, FunctionCategories.Math, false,
                new ArgumentDescriptor(Numeric, true, false),
                new ArgumentDescriptor(Numeric, true, false),
                new ArgumentDescriptor(DataType.Integer, true, false));

        public static readonly FunctionDescriptor Add = new FunctionDescriptor(
            FunctionNames.Add, FunctionDescriptions.Add, FunctionCategories.Operators, false,
                new ArgumentDescriptor(Numeric, true, false),
                new ArgumentDescriptor(Numeric, true, false),
                new ArgumentDescriptor(Numeric, true, false));

        public static readonly FunctionDescriptor Subtract = new FunctionDescriptor(
            FunctionNames.Subtract, FunctionDescriptions.Subtract, FunctionCategories.Operators, false,
                new ArgumentDescriptor(Numeric, true, false),
                new ArgumentDescriptor(Numeric, true, false),
                new ArgumentDescriptor(Numeric, true, false));

        public static readonly FunctionDescriptor Multiply = new FunctionDescriptor(
            FunctionNames.Multiply, FunctionDescriptions.Multiply, FunctionCategories.Operators, false,
                new ArgumentDescriptor(Numeric, true, false),
                new ArgumentDescriptor(Numeric, true, false),
                new ArgumentDescriptor(Numeric, true, false));

        public static readonly FunctionDescriptor Divide = new FunctionDescriptor(
            FunctionNames.Divide, FunctionDescriptions.Divide, FunctionCategories.Operators, false,
                new ArgumentDescriptor(Numeric, true, false),
                new ArgumentDescriptor(Numeric, true, false),
                new ArgumentDescriptor(Numeric, true, false));

        public static readonly FunctionDescriptor EqualTo = new FunctionDescriptor(
            FunctionNames.EqualTo, FunctionDescriptions.EqualTo, FunctionCategories.Operators, false,
                new ArgumentDescriptor(DataType.Boolean, true, false),
                new ArgumentDescriptor(AnyValue, true, false),
                new ArgumentDescriptor(AnyValue, true, false));

        public static readonly FunctionDescriptor GreaterThan = new FunctionDescriptor(
            FunctionNames.GreaterThan, FunctionDescriptions.GreaterThan, FunctionCategories.Operators, false,
                new ArgumentDescriptor(DataType.Boolean, true, false),
                new ArgumentDescriptor(Orderable, true, false),
                new ArgumentDescriptor(Orderable, true, false));

        public static readonly FunctionDescriptor GreaterThanOrEqualTo = new FunctionDescriptor(
            FunctionNames.GreaterThanOrEqualTo, FunctionDescriptions.GreaterThanOrEqualTo, FunctionCategories.Operators, false,
                new ArgumentDescriptor(DataType.Boolean, true, false),
                new ArgumentDescriptor(Orderable, true, false),
                new ArgumentDescriptor(Orderable, true, false));

        public static readonly FunctionDescriptor LessThan = new FunctionDescriptor(
            FunctionNames.LessThan, FunctionDescriptions.LessThan, FunctionCategories.Operators, false,
                new ArgumentDescriptor(DataType.Boolean, true, false),
                new ArgumentDescriptor(Orderable, true, false),
                new ArgumentDescriptor(Orderable, true, false));

        public static readonly FunctionDescriptor LessThanOrEqualTo = new FunctionDescriptor(
            FunctionNames.LessThanOrEqualTo, FunctionDescriptions.LessThanOrEqualTo, FunctionCategories.Operators, false,
                new ArgumentDescriptor(DataType.Boolean, true, false),
                new ArgumentDescriptor(Orderable, true, false),
                new ArgumentDescriptor(Orderable, true, false));

        public static readonly FunctionDescriptor NotEqualTo = new FunctionDescriptor(
            FunctionNames.NotEqualTo, FunctionDescriptions.NotEqualTo, FunctionCategories.Operators, false,
                new ArgumentDescriptor(DataType.Boolean, true, false),
                new ArgumentDescriptor(AnyValue, true, false),
                new ArgumentDescriptor(AnyValue, true, false));

        public static readonly FunctionDescriptor Exponential = new FunctionDescriptor(
            FunctionNames.Exponential, FunctionDescriptions.Exponential, FunctionCategories.Math, false,
                new ArgumentDescriptor(Numeric, true, false),
                new ArgumentDescriptor(Numeric, true, false),
                new ArgumentDescriptor(Numeric, true, false));

        public static readonly FunctionDescriptor Negate = new FunctionDescriptor(
            FunctionNames.Negate, FunctionDescriptions.Negate, FunctionCategories.Operators, false,
                new ArgumentDescriptor(Numeric, true, false),
                new ArgumentDescriptor(Numeric, true, false));

        public static readonly FunctionDescriptor Between = new FunctionDescriptor(
            FunctionNames.Between, FunctionDescriptions.Between, FunctionCategories.Operators, false,
                new ArgumentDescriptor(DataType.Boolean, true, false),
                new ArgumentDescriptor(Orderable, true, false),
                new ArgumentDescriptor(Orderable, true, false),
                new ArgumentDescriptor(Orderable, true, false));

        public static readonly FunctionDescriptor BeginsWith = new FunctionDescriptor(
            FunctionNames.BeginsWith, FunctionDescriptions.BeginsWith, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.Boolean, true, false),
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(DataType.String, true, false));

        public static readonly FunctionDescriptor Substring = new FunctionDescriptor(
            FunctionNames.Substring, FunctionDescriptions.Substring, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(DataType.Integer, true, false));

        public static readonly FunctionDescriptor Left = new FunctionDescriptor(
            FunctionNames.Left, FunctionDescriptions.Left, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(DataType.Integer, true, false));

        public static readonly FunctionDescriptor Right = new FunctionDescriptor(
            FunctionNames.Right, FunctionDescriptions.Right, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(DataType.Integer, true, false));

        public static readonly FunctionDescriptor Upper = new FunctionDescriptor(
            FunctionNames.Upper, FunctionDescriptions.Upper, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(DataType.String, true, false));

        public static readonly FunctionDescriptor Lower = new FunctionDescriptor(
            FunctionNames.Lower, FunctionDescriptions.Lower, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(DataType.String, true, false));

        public static readonly FunctionDescriptor LeftTrim = new FunctionDescriptor(
            FunctionNames.LeftTrim, FunctionDescriptions.LeftTrim, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(DataType.String, true, false));

        public static readonly FunctionDescriptor RightTrim = new FunctionDescriptor(
            FunctionNames.RightTrim, FunctionDescriptions.RightTrim, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(DataType.String, true, false));

        public static readonly FunctionDescriptor Concat = new FunctionDescriptor(
            FunctionNames.Concat, FunctionDescriptions.Concat, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(DataType.String, true, false));

        public static readonly FunctionDescriptor Find = new FunctionDescriptor(
            FunctionNames.Find, FunctionDescriptions.Find, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(DataType.String, true, false));

        public static readonly FunctionDescriptor Length = new FunctionDescriptor(
            FunctionNames.Length, FunctionDescriptions.Length, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.Integer, true, false),
                new ArgumentDescriptor(DataType.String, true, false));

        public static readonly FunctionDescriptor Replace = new FunctionDescriptor(
            FunctionNames.Replace, FunctionDescriptions.Replace, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(DataType.String, true, false));

        public static readonly FunctionDescriptor Contains = new FunctionDescriptor(
            FunctionNames.Contains, FunctionDescriptions.Contains, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.Boolean, true, false),
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(DataType.String, true, false));

        public static readonly FunctionDescriptor DoesNotContain = new FunctionDescriptor(
            FunctionNames.DoesNotContain, FunctionDescriptions.DoesNotContain, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.Boolean, true, false),
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(DataType.String, true, false));

        public static readonly FunctionDescriptor DoesNotBeginWith = new FunctionDescriptor(
            FunctionNames.DoesNotBeginWith, FunctionDescriptions.DoesNotBeginWith, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.Boolean, true, false),
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(DataType.String, true, false));

        public static readonly FunctionDescriptor Filter = new FunctionDescriptor(
            FunctionNames.Filter, FunctionDescriptions.Filter, FunctionCategories.Miscellaneous, false,
                new ArgumentDescriptor(DataType.Boolean, true, false),
                new ArgumentDescriptor(DataType.Boolean, true, false));

        public static readonly FunctionDescriptor GetUserValue = new FunctionDescriptor(
            FunctionNames.GetUserValue, FunctionDescriptions.GetUserValue, FunctionCategories.UserContext, false,
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(DataType.String, true, false));

        public static readonly FunctionDescriptor GetUserValues = new FunctionDescriptor(
            FunctionNames.GetUserValues, FunctionDescriptions.GetUserValues, FunctionCategories.UserContext, false,
                new ArgumentDescriptor(DataType.String, true, true),
                new ArgumentDescriptor(DataType.String, true, false));

        public static readonly FunctionDescriptor SumDistinct = new FunctionDescriptor(
            FunctionNames.SumDistinct, FunctionDescriptions.SumDistinct, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(Numeric, true, false),
                new ArgumentDescriptor(Numeric, true, false));

        public static readonly FunctionDescriptor EndsWith = new FunctionDescriptor(
            FunctionNames.EndsWith, FunctionDescriptions.EndsWith, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.Boolean, true, false),
                new ArgumentDescriptor(DataType.String, true, false),
                new ArgumentDescriptor(DataType.String, true, false));

        public static readonly FunctionDescriptor Over = new FunctionDescriptor(
            FunctionNames.Over, FunctionDescriptions.Over, FunctionCategories.Window, false,
                new ArgumentDescriptor(AnyValue, true, false),
                new ArgumentDescriptor(AnyValue, true, false),
                new ArgumentDescriptor(AnyValue, true, false),
                new ArgumentDescriptor(AnyValue, true, false),
                new ArgumentDescriptor(AnyValue, true, false));

        public static readonly FunctionDescriptor PartitionBy = Clauses(FunctionNames.PartitionBy, FunctionDescriptions.PartitionBy);

        public static readonly FunctionDescriptor OrderBy = Clauses(FunctionNames.OrderBy, FunctionDescriptions.OrderBy);

        public static readonly FunctionDescriptor Rows = Clauses(FunctionNames.Rows, FunctionDescriptions.Rows);

        public static readonly FunctionDescriptor Range = Clauses(FunctionNames.Range, FunctionDescriptions.Range);

        public static readonly FunctionDescriptor WindowFrame = Clauses(FunctionNames.WindowFrame, FunctionDescriptions.WindowFrame);

        public static readonly FunctionDescriptor RowNumber = new FunctionDescriptor(
            FunctionNames.RowNumber, FunctionDescriptions.RowNumber, FunctionCategories.Window, false,
                new ArgumentDescriptor(DataType.Integer, false, false));

        public static readonly FunctionDescriptor DenseRank = new FunctionDescriptor(
            FunctionNames.DenseRank, FunctionDescriptions.DenseRank, FunctionCategories.Window, false,
                new ArgumentDescriptor(DataType.Integer, false, false));

        public static readonly FunctionDescriptor Rank = new FunctionDescriptor(
            FunctionNames.Rank, FunctionDescriptions.Rank, FunctionCategories.Window, false,
                new ArgumentDescriptor(DataType.Integer, false, false));

        public static readonly FunctionDescriptor FirstValue = new FunctionDescriptor(
            FunctionNames.FirstValue, FunctionDescriptions.FirstValue, FunctionCategories.Window, false,
                new ArgumentDescriptor(AnyValue, true, false),
                new ArgumentDescriptor(AnyValue, true, false));

        /// <summary>A window clause taking one to eight expressions.</summary>
        private static FunctionDescriptor Clauses(string name, string description)
        {
            return new FunctionDescriptor(name, description, FunctionCategories.Window, false,
                new ArgumentDescriptor(AnyValue, true, false),
                Enumerable.Repeat(new ArgumentDescriptor(AnyValue, true, false), 8).ToArray());
        }
    }
}
