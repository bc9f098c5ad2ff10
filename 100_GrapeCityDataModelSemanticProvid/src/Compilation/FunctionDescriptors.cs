namespace GrapeCity.DataModel.SemanticProvider.Compilation
{
    using GrapeCity.DataModel.SemanticModeling.Definition;
    using GrapeCity.DataModel.SemanticModeling.Extensibility;

    /// <summary>
    /// The descriptors of the functions semantic expressions may call: name, description,
    /// category, whether it aggregates, and the data types of its result and arguments.
    /// </summary>
    public static class FunctionDescriptors
    {
        private const DataType Numeric = DataType.IsValueNumber;
        private const DataType Orderable = DataType.Orderable;
        private const DataType AnyValue = DataType.All | DataType.Long | DataType.Number | DataType.Image;
        private const DataType Countable = AnyValue | DataType.Entity;

        public static readonly FunctionDescriptor Count = new FunctionDescriptor(
            FunctionNames.Count, FunctionDescriptions.Count, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.CountReturnValueDescription),
                new ArgumentDescriptor(Countable, true, false, FunctionArgumentDescriptions.CountArgument1Name, FunctionArgumentDescriptions.CountArgument1Description));

        public static readonly FunctionDescriptor CountDistinct = new FunctionDescriptor(
            FunctionNames.CountDistinct, FunctionDescriptions.CountDistinct, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.CountDistinctReturnValueDescription),
                new ArgumentDescriptor(Countable, true, false, FunctionArgumentDescriptions.CountDistinctArgument1Name, FunctionArgumentDescriptions.CountDistinctArgument1Description));

        public static readonly FunctionDescriptor Max = new FunctionDescriptor(
            FunctionNames.Max, FunctionDescriptions.Max, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(Orderable, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.MaxReturnValueDescription),
                new ArgumentDescriptor(Orderable, true, false, FunctionArgumentDescriptions.MaxArgument1Name, FunctionArgumentDescriptions.MaxArgument1Description));

        public static readonly FunctionDescriptor Min = new FunctionDescriptor(
            FunctionNames.Min, FunctionDescriptions.Min, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(Orderable, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.MinReturnValueDescription),
                new ArgumentDescriptor(Orderable, true, false, FunctionArgumentDescriptions.MinArgument1Name, FunctionArgumentDescriptions.MinArgument1Description));

        public static readonly FunctionDescriptor SqSum = new FunctionDescriptor(
            FunctionNames.SqSum, FunctionDescriptions.SqSum, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.SqSumReturnValueDescription),
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.SqSumArgument1Name, FunctionArgumentDescriptions.SqSumArgument1Description));

        public static readonly FunctionDescriptor Sum = new FunctionDescriptor(
            FunctionNames.Sum, FunctionDescriptions.Sum, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.SumReturnValueDescription),
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.SumArgument1Name, FunctionArgumentDescriptions.SumArgument1Description));

        public static readonly FunctionDescriptor Average = new FunctionDescriptor(
            FunctionNames.Average, FunctionDescriptions.Average, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.AverageReturnValueDescription),
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.AverageArgument1Name, FunctionArgumentDescriptions.AverageArgument1Description));

        public static readonly FunctionDescriptor StDev = new FunctionDescriptor(
            FunctionNames.StDev, FunctionDescriptions.StDev, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(DataType.Float, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.StDevReturnValueDescription),
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.StDevArgument1Name, FunctionArgumentDescriptions.StDevArgument1Description));

        public static readonly FunctionDescriptor StDevP = new FunctionDescriptor(
            FunctionNames.StDevP, FunctionDescriptions.StDevP, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(DataType.Float, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.StDevPReturnValueDescription),
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.StDevPArgument1Name, FunctionArgumentDescriptions.StDevPArgument1Description));

        public static readonly FunctionDescriptor Var = new FunctionDescriptor(
            FunctionNames.Var, FunctionDescriptions.Var, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(DataType.Float, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.VarReturnValueDescription),
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.VarArgument1Name, FunctionArgumentDescriptions.VarArgument1Description));

        public static readonly FunctionDescriptor VarP = new FunctionDescriptor(
            FunctionNames.VarP, FunctionDescriptions.VarP, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(DataType.Float, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.VarPReturnValueDescription),
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.VarPArgument1Name, FunctionArgumentDescriptions.VarPArgument1Description));

        public static readonly FunctionDescriptor Aggregate = new FunctionDescriptor(
            FunctionNames.Aggregate, FunctionDescriptions.Aggregate, FunctionCategories.Aggregate, true,
                new ArgumentDescriptor(AnyValue, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.AggregateReturnValueDescription),
                new ArgumentDescriptor(AnyValue, true, false, FunctionArgumentDescriptions.AggregateArgument1Name, FunctionArgumentDescriptions.AggregateArgument1Description));

        public static readonly FunctionDescriptor If = new FunctionDescriptor(
            FunctionNames.If, FunctionDescriptions.If, FunctionCategories.Conditional, false,
                new ArgumentDescriptor(AnyValue, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.IfReturnValueDescription),
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.IfArgument1Name, FunctionArgumentDescriptions.IfArgument1Description),
                new ArgumentDescriptor(AnyValue, true, false, FunctionArgumentDescriptions.IfArgument2Name, FunctionArgumentDescriptions.IfArgument2Description),
                new ArgumentDescriptor(AnyValue, true, false, FunctionArgumentDescriptions.IfArgument3Name, FunctionArgumentDescriptions.IfArgument3Description));

        public static readonly FunctionDescriptor In = new FunctionDescriptor(
            FunctionNames.In, FunctionDescriptions.In, FunctionCategories.Conditional, false,
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.InReturnValueDescription),
                new ArgumentDescriptor(AnyValue, true, true, FunctionArgumentDescriptions.InArgument1Name, FunctionArgumentDescriptions.InArgument1Description),
                new ArgumentDescriptor(AnyValue, true, false, FunctionArgumentDescriptions.InArgument2Name, FunctionArgumentDescriptions.InArgument2Description));

        public static readonly FunctionDescriptor NotIn = new FunctionDescriptor(
            FunctionNames.NotIn, FunctionDescriptions.NotIn, FunctionCategories.Conditional, false,
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, string.Empty),
                new ArgumentDescriptor(AnyValue, true, true, string.Empty, string.Empty),
                new ArgumentDescriptor(AnyValue, true, false, string.Empty, string.Empty));

        public static readonly FunctionDescriptor Switch = new FunctionDescriptor(
            FunctionNames.Switch, FunctionDescriptions.Switch, FunctionCategories.Conditional, false,
                new ArgumentDescriptor(AnyValue, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.SwitchReturnValueDescription),
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.SwitchArgument1Name, FunctionArgumentDescriptions.SwitchArgument1Description),
                new ArgumentDescriptor(AnyValue, true, false, FunctionArgumentDescriptions.SwitchArgument2Name, FunctionArgumentDescriptions.SwitchArgument2Description));

        public static readonly FunctionDescriptor Binary16 = new FunctionDescriptor(
            FunctionNames.Binary16, FunctionDescriptions.Binary16, FunctionCategories.Conversion, false,
                new ArgumentDescriptor(DataType.Binary, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.Binary16ReturnValueDescription),
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.Binary16Argument1Name, FunctionArgumentDescriptions.Binary16Argument1Description));

        public static readonly FunctionDescriptor Decimal = new FunctionDescriptor(
            FunctionNames.Decimal, FunctionDescriptions.Decimal, FunctionCategories.Conversion, false,
                new ArgumentDescriptor(DataType.Decimal, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.DecimalReturnValueDescription),
                new ArgumentDescriptor(AnyValue, true, false, FunctionArgumentDescriptions.DecimalArgument1Name, FunctionArgumentDescriptions.DecimalArgument1Description));

        public static readonly FunctionDescriptor Float = new FunctionDescriptor(
            FunctionNames.Float, FunctionDescriptions.Float, FunctionCategories.Conversion, false,
                new ArgumentDescriptor(DataType.Float, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.FloatReturnValueDescription),
                new ArgumentDescriptor(AnyValue, true, false, FunctionArgumentDescriptions.FloatArgument1Name, FunctionArgumentDescriptions.FloatArgument1Description));

        public static readonly FunctionDescriptor Int = new FunctionDescriptor(
            FunctionNames.Int, FunctionDescriptions.Int, FunctionCategories.Conversion, false,
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.IntReturnValueDescription),
                new ArgumentDescriptor(AnyValue, true, false, FunctionArgumentDescriptions.IntArgument1Name, FunctionArgumentDescriptions.IntArgument1Description));

        public static readonly FunctionDescriptor Text = new FunctionDescriptor(
            FunctionNames.Text, FunctionDescriptions.Text, FunctionCategories.Conversion, false,
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.TextReturnValueDescription),
                new ArgumentDescriptor(AnyValue, true, false, FunctionArgumentDescriptions.TextArgument1Name, FunctionArgumentDescriptions.TextArgument1Description));

        public static readonly FunctionDescriptor DateAdd = new FunctionDescriptor(
            FunctionNames.DateAdd, FunctionDescriptions.DateAdd, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.DateTime, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.DateAddReturnValueDescription),
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.DateAddArgument1Name, FunctionArgumentDescriptions.DateAddArgument1Description),
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DateAddArgument2Name, FunctionArgumentDescriptions.DateAddArgument2Description),
                new ArgumentDescriptor(DataType.DateTime, true, false, FunctionArgumentDescriptions.DateAddArgument3Name, FunctionArgumentDescriptions.DateAddArgument3Description));

        public static readonly FunctionDescriptor DateDiff = new FunctionDescriptor(
            FunctionNames.DateDiff, FunctionDescriptions.DateDiff, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.DateDiffReturnValueDescription),
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.DateDiffArgument1Name, FunctionArgumentDescriptions.DateDiffArgument1Description),
                new ArgumentDescriptor(DataType.DateTime, true, false, FunctionArgumentDescriptions.DateDiffArgument2Name, FunctionArgumentDescriptions.DateDiffArgument2Description),
                new ArgumentDescriptor(DataType.DateTime, true, false, FunctionArgumentDescriptions.DateDiffArgument3Name, FunctionArgumentDescriptions.DateDiffArgument3Description));

        public static readonly FunctionDescriptor Date = new FunctionDescriptor(
            FunctionNames.Date, FunctionDescriptions.Date, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.DateTime, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.DateReturnValueDescription),
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DateArgument1Name, FunctionArgumentDescriptions.DateArgument1Description),
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DateArgument2Name, FunctionArgumentDescriptions.DateArgument2Description),
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DateArgument3Name, FunctionArgumentDescriptions.DateArgument3Description));

        public static readonly FunctionDescriptor DateOnly = new FunctionDescriptor(
            FunctionNames.DateOnly, FunctionDescriptions.DateOnly, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.DateTime, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.DateOnlyReturnValueDescription),
                new ArgumentDescriptor(DataType.DateTime, true, false, FunctionArgumentDescriptions.DateOnlyArgument1Name, FunctionArgumentDescriptions.DateOnlyArgument1Description));

        public static readonly FunctionDescriptor DateTime = new FunctionDescriptor(
            FunctionNames.DateTime, FunctionDescriptions.DateTime, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.DateTime, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.DateTimeReturnValueDescription),
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DateTimeArgument1Name, FunctionArgumentDescriptions.DateTimeArgument1Description),
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DateTimeArgument2Name, FunctionArgumentDescriptions.DateTimeArgument2Description),
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DateTimeArgument3Name, FunctionArgumentDescriptions.DateTimeArgument3Description),
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DateTimeArgument4Name, FunctionArgumentDescriptions.DateTimeArgument4Description),
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DateTimeArgument5Name, FunctionArgumentDescriptions.DateTimeArgument5Description));

        public static readonly FunctionDescriptor Now = new FunctionDescriptor(
            FunctionNames.Now, FunctionDescriptions.Now, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.DateTime, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.NowReturnValueDescription));

        public static readonly FunctionDescriptor Today = new FunctionDescriptor(
            FunctionNames.Today, FunctionDescriptions.Today, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.DateTime, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.TodayReturnValueDescription));

        public static readonly FunctionDescriptor Day = new FunctionDescriptor(
            FunctionNames.Day, FunctionDescriptions.Day, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.DayReturnValueDescription),
                new ArgumentDescriptor(DataType.DateTime, true, false, FunctionArgumentDescriptions.DayArgument1Name, FunctionArgumentDescriptions.DayArgument1Description));

        public static readonly FunctionDescriptor DayOfWeek = new FunctionDescriptor(
            FunctionNames.DayOfWeek, FunctionDescriptions.DayOfWeek, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.DayOfWeekReturnValueDescription),
                new ArgumentDescriptor(DataType.DateTime, true, false, FunctionArgumentDescriptions.DayOfWeekArgument1Name, FunctionArgumentDescriptions.DayOfWeekArgument1Description));

        public static readonly FunctionDescriptor DayOfYear = new FunctionDescriptor(
            FunctionNames.DayOfYear, FunctionDescriptions.DayOfYear, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.DayOfYearReturnValueDescription),
                new ArgumentDescriptor(DataType.DateTime, true, false, FunctionArgumentDescriptions.DayOfYearArgument1Name, FunctionArgumentDescriptions.DayOfYearArgument1Description));

        public static readonly FunctionDescriptor Hour = new FunctionDescriptor(
            FunctionNames.Hour, FunctionDescriptions.Hour, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.HourReturnValueDescription),
                new ArgumentDescriptor(DataType.DateTime, true, false, FunctionArgumentDescriptions.HourArgument1Name, FunctionArgumentDescriptions.HourArgument1Description));

        public static readonly FunctionDescriptor Minute = new FunctionDescriptor(
            FunctionNames.Minute, FunctionDescriptions.Minute, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.MinuteReturnValueDescription),
                new ArgumentDescriptor(DataType.DateTime, true, false, FunctionArgumentDescriptions.MinuteArgument1Name, FunctionArgumentDescriptions.MinuteArgument1Description));

        public static readonly FunctionDescriptor Month = new FunctionDescriptor(
            FunctionNames.Month, FunctionDescriptions.Month, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.MonthReturnValueDescription),
                new ArgumentDescriptor(DataType.DateTime, true, false, FunctionArgumentDescriptions.MonthArgument1Name, FunctionArgumentDescriptions.MonthArgument1Description));

        public static readonly FunctionDescriptor Quarter = new FunctionDescriptor(
            FunctionNames.Quarter, FunctionDescriptions.Quarter, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.QuarterReturnValueDescription),
                new ArgumentDescriptor(DataType.DateTime, true, false, FunctionArgumentDescriptions.QuarterArgument1Name, FunctionArgumentDescriptions.QuarterArgument1Description));

        public static readonly FunctionDescriptor Second = new FunctionDescriptor(
            FunctionNames.Second, FunctionDescriptions.Second, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.SecondReturnValueDescription),
                new ArgumentDescriptor(DataType.DateTime, true, false, FunctionArgumentDescriptions.SecondArgument1Name, FunctionArgumentDescriptions.SecondArgument1Description));

        public static readonly FunctionDescriptor Week = new FunctionDescriptor(
            FunctionNames.Week, FunctionDescriptions.Week, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.WeekReturnValueDescription),
                new ArgumentDescriptor(DataType.DateTime, true, false, FunctionArgumentDescriptions.WeekArgument1Name, FunctionArgumentDescriptions.WeekArgument1Description));

        public static readonly FunctionDescriptor Year = new FunctionDescriptor(
            FunctionNames.Year, FunctionDescriptions.Year, FunctionCategories.DateTime, false,
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.YearReturnValueDescription),
                new ArgumentDescriptor(DataType.DateTime, true, false, FunctionArgumentDescriptions.YearArgument1Name, FunctionArgumentDescriptions.YearArgument1Description));

        public static readonly FunctionDescriptor And = new FunctionDescriptor(
            FunctionNames.And, FunctionDescriptions.And, FunctionCategories.Logical, false,
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.AndReturnValueDescription),
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.AndArgument1Name, FunctionArgumentDescriptions.AndArgument1Description),
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.AndArgument2Name, FunctionArgumentDescriptions.AndArgument2Description));

        public static readonly FunctionDescriptor Or = new FunctionDescriptor(
            FunctionNames.Or, FunctionDescriptions.Or, FunctionCategories.Logical, false,
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.OrReturnValueDescription),
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.OrArgument1Name, FunctionArgumentDescriptions.OrArgument1Description),
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.OrArgument2Name, FunctionArgumentDescriptions.OrArgument2Description));

        public static readonly FunctionDescriptor Not = new FunctionDescriptor(
            FunctionNames.Not, FunctionDescriptions.Not, FunctionCategories.Logical, false,
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.NotReturnValueDescription),
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.NotArgument1Name, FunctionArgumentDescriptions.NotArgument1Description));

        public static readonly FunctionDescriptor Mod = new FunctionDescriptor(
            FunctionNames.Mod, FunctionDescriptions.Mod, FunctionCategories.Math, false,
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.ModReturnValueDescription),
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.ModArgument1Name, FunctionArgumentDescriptions.ModArgument1Description),
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.ModArgument2Name, FunctionArgumentDescriptions.ModArgument2Description));

        public static readonly FunctionDescriptor Trunc = new FunctionDescriptor(
            FunctionNames.Trunc, FunctionDescriptions.Trunc, FunctionCategories.Math, false,
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.TruncReturnValueDescription),
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.TruncArgument1Name, FunctionArgumentDescriptions.TruncArgument1Description),
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.TruncArgument2Name, FunctionArgumentDescriptions.TruncArgument2Description));

        public static readonly FunctionDescriptor Round = new FunctionDescriptor(
            FunctionNames.Round, FunctionDescriptions.Round, FunctionCategories.Math, false,
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.RoundReturnValueDescription),
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.RoundArgument1Name, FunctionArgumentDescriptions.RoundArgument1Description),
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.RoundArgument2Name, FunctionArgumentDescriptions.RoundArgument2Description));

        public static readonly FunctionDescriptor Add = new FunctionDescriptor(
            FunctionNames.Add, FunctionDescriptions.Add, FunctionCategories.Operators, false,
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.AddReturnValueDescription),
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.AddArgument1Name, FunctionArgumentDescriptions.AddArgument1Description),
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.AddArgument2Name, FunctionArgumentDescriptions.AddArgument2Description));

        public static readonly FunctionDescriptor Subtract = new FunctionDescriptor(
            FunctionNames.Subtract, FunctionDescriptions.Subtract, FunctionCategories.Operators, false,
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.SubtractReturnValueDescription),
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.SubtractArgument1Name, FunctionArgumentDescriptions.SubtractArgument1Description),
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.SubtractArgument2Name, FunctionArgumentDescriptions.SubtractArgument2Description));

        public static readonly FunctionDescriptor Multiply = new FunctionDescriptor(
            FunctionNames.Multiply, FunctionDescriptions.Multiply, FunctionCategories.Operators, false,
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.MultiplyReturnValueDescription),
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.MultiplyArgument1Name, FunctionArgumentDescriptions.MultiplyArgument1Description),
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.MultiplyArgument2Name, FunctionArgumentDescriptions.MultiplyArgument2Description));

        public static readonly FunctionDescriptor Divide = new FunctionDescriptor(
            FunctionNames.Divide, FunctionDescriptions.Divide, FunctionCategories.Operators, false,
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.DivideReturnValueDescription),
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.DivideArgument1Name, FunctionArgumentDescriptions.DivideArgument1Description),
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.DivideArgument2Name, FunctionArgumentDescriptions.DivideArgument2Description));

        public static readonly FunctionDescriptor EqualTo = new FunctionDescriptor(
            FunctionNames.EqualTo, FunctionDescriptions.EqualTo, FunctionCategories.Operators, false,
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.EqualToReturnValueDescription),
                new ArgumentDescriptor(AnyValue, true, false, FunctionArgumentDescriptions.EqualToArgument1Name, FunctionArgumentDescriptions.EqualToArgument1Description),
                new ArgumentDescriptor(AnyValue, true, false, FunctionArgumentDescriptions.EqualToArgument2Name, FunctionArgumentDescriptions.EqualToArgument2Description));

        public static readonly FunctionDescriptor GreaterThan = new FunctionDescriptor(
            FunctionNames.GreaterThan, FunctionDescriptions.GreaterThan, FunctionCategories.Operators, false,
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.GreaterThanReturnValueDescription),
                new ArgumentDescriptor(Orderable, true, false, FunctionArgumentDescriptions.GreaterThanArgument1Name, FunctionArgumentDescriptions.GreaterThanArgument1Description),
                new ArgumentDescriptor(Orderable, true, false, FunctionArgumentDescriptions.GreaterThanArgument2Name, FunctionArgumentDescriptions.GreaterThanArgument2Description));

        public static readonly FunctionDescriptor GreaterThanOrEqualTo = new FunctionDescriptor(
            FunctionNames.GreaterThanOrEqualTo, FunctionDescriptions.GreaterThanOrEqualTo, FunctionCategories.Operators, false,
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.GreaterThanOrEqualToReturnValueDescription),
                new ArgumentDescriptor(Orderable, true, false, FunctionArgumentDescriptions.GreaterThanOrEqualToArgument1Name, FunctionArgumentDescriptions.GreaterThanOrEqualToArgument1Description),
                new ArgumentDescriptor(Orderable, true, false, FunctionArgumentDescriptions.GreaterThanOrEqualToArgument2Name, FunctionArgumentDescriptions.GreaterThanOrEqualToArgument2Description));

        public static readonly FunctionDescriptor LessThan = new FunctionDescriptor(
            FunctionNames.LessThan, FunctionDescriptions.LessThan, FunctionCategories.Operators, false,
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.LessThanReturnValueDescription),
                new ArgumentDescriptor(Orderable, true, false, FunctionArgumentDescriptions.LessThanArgument1Name, FunctionArgumentDescriptions.LessThanArgument1Description),
                new ArgumentDescriptor(Orderable, true, false, FunctionArgumentDescriptions.LessThanArgument2Name, FunctionArgumentDescriptions.LessThanArgument2Description));

        public static readonly FunctionDescriptor LessThanOrEqualTo = new FunctionDescriptor(
            FunctionNames.LessThanOrEqualTo, FunctionDescriptions.LessThanOrEqualTo, FunctionCategories.Operators, false,
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.LessThanOrEqualToReturnValueDescription),
                new ArgumentDescriptor(Orderable, true, false, FunctionArgumentDescriptions.LessThanOrEqualToArgument1Name, FunctionArgumentDescriptions.LessThanOrEqualToArgument1Description),
                new ArgumentDescriptor(Orderable, true, false, FunctionArgumentDescriptions.LessThanOrEqualToArgument2Name, FunctionArgumentDescriptions.LessThanOrEqualToArgument2Description));

        public static readonly FunctionDescriptor NotEqualTo = new FunctionDescriptor(
            FunctionNames.NotEqualTo, FunctionDescriptions.NotEqualTo, FunctionCategories.Operators, false,
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.NotEqualToReturnValueDescription),
                new ArgumentDescriptor(AnyValue, true, false, FunctionArgumentDescriptions.NotEqualToArgument1Name, FunctionArgumentDescriptions.NotEqualToArgument1Description),
                new ArgumentDescriptor(AnyValue, true, false, FunctionArgumentDescriptions.NotEqualToArgument2Name, FunctionArgumentDescriptions.NotEqualToArgument2Description));

        public static readonly FunctionDescriptor Exponential = new FunctionDescriptor(
            FunctionNames.Exponential, FunctionDescriptions.Exponential, FunctionCategories.Math, false,
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.ExponentialReturnValueDescription),
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.ExponentialArgument1Name, FunctionArgumentDescriptions.ExponentialArgument1Description),
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.ExponentialArgument2Name, FunctionArgumentDescriptions.ExponentialArgument2Description));

        public static readonly FunctionDescriptor Negate = new FunctionDescriptor(
            FunctionNames.Negate, FunctionDescriptions.Negate, FunctionCategories.Operators, false,
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.NegateReturnValueDescription),
                new ArgumentDescriptor(Numeric, true, false, FunctionArgumentDescriptions.NegateArgument1Name, FunctionArgumentDescriptions.NegateArgument1Description));

        public static readonly FunctionDescriptor Between = new FunctionDescriptor(
            FunctionNames.Between, FunctionDescriptions.Between, FunctionCategories.Operators, false,
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.BetweenReturnValueDescription),
                new ArgumentDescriptor(Orderable, true, false, FunctionArgumentDescriptions.BetweenArgument1Name, FunctionArgumentDescriptions.BetweenArgument1Description),
                new ArgumentDescriptor(Orderable, true, false, FunctionArgumentDescriptions.BetweenArgument2Name, FunctionArgumentDescriptions.BetweenArgument2Description),
                new ArgumentDescriptor(Orderable, true, false, FunctionArgumentDescriptions.BetweenArgument3Name, FunctionArgumentDescriptions.BetweenArgument3Description));

        public static readonly FunctionDescriptor BeginsWith = new FunctionDescriptor(
            FunctionNames.BeginsWith, FunctionDescriptions.BeginsWith, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.BeginsWithReturnValueDescription),
                new ArgumentDescriptor(DataType.String, true, false, string.Empty, FunctionArgumentDescriptions.BeginsWithArgument1Description),
                new ArgumentDescriptor(DataType.String, true, false, string.Empty, FunctionArgumentDescriptions.BeginsWithArgument2Description));

        public static readonly FunctionDescriptor Substring = new FunctionDescriptor(
            FunctionNames.Substring, FunctionDescriptions.Substring, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.SubstringReturnValueDescription),
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.SubstringArgument1Name, FunctionArgumentDescriptions.SubstringArgument1Description),
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.SubstringArgument2Name, FunctionArgumentDescriptions.SubstringArgument2Description),
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.SubstringArgument3Name, FunctionArgumentDescriptions.SubstringArgument3Description));

        public static readonly FunctionDescriptor Left = new FunctionDescriptor(
            FunctionNames.Left, FunctionDescriptions.Left, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.LeftReturnValueDescription),
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.LeftArgument1Name, FunctionArgumentDescriptions.LeftArgument1Description),
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.LeftArgument2Name, FunctionArgumentDescriptions.LeftArgument2Description));

        public static readonly FunctionDescriptor Right = new FunctionDescriptor(
            FunctionNames.Right, FunctionDescriptions.Right, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.RightReturnValueDescription),
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.RightArgument1Name, FunctionArgumentDescriptions.RightArgument1Description),
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.RightArgument2Name, FunctionArgumentDescriptions.RightArgument2Description));

        public static readonly FunctionDescriptor Upper = new FunctionDescriptor(
            FunctionNames.Upper, FunctionDescriptions.Upper, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.UpperReturnValueDescription),
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.UpperArgument1Name, FunctionArgumentDescriptions.UpperArgument1Description));

        public static readonly FunctionDescriptor Lower = new FunctionDescriptor(
            FunctionNames.Lower, FunctionDescriptions.Lower, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.LowerReturnValueDescription),
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.LowerArgument1Name, FunctionArgumentDescriptions.LowerArgument1Description));

        public static readonly FunctionDescriptor LeftTrim = new FunctionDescriptor(
            FunctionNames.LeftTrim, FunctionDescriptions.LeftTrim, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.LeftTrimReturnValueDescription),
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.LeftTrimArgument1Name, FunctionArgumentDescriptions.LeftTrimArgument1Description));

        public static readonly FunctionDescriptor RightTrim = new FunctionDescriptor(
            FunctionNames.RightTrim, FunctionDescriptions.RightTrim, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.RightTrimReturnValueDescription),
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.RightTrimArgument1Name, FunctionArgumentDescriptions.RightTrimArgument1Description));

        public static readonly FunctionDescriptor Concat = new FunctionDescriptor(
            FunctionNames.Concat, FunctionDescriptions.Concat, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.ConcatReturnValueDescription),
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.ConcatArgument1Name, FunctionArgumentDescriptions.ConcatArgument1Description),
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.ConcatArgument2Name, FunctionArgumentDescriptions.ConcatArgument2Description));

        public static readonly FunctionDescriptor Find = new FunctionDescriptor(
            FunctionNames.Find, FunctionDescriptions.Find, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.FindReturnValueDescription),
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.FindArgument1Name, FunctionArgumentDescriptions.FindArgument1Description),
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.FindArgument2Name, FunctionArgumentDescriptions.FindArgument2Description));

        public static readonly FunctionDescriptor Length = new FunctionDescriptor(
            FunctionNames.Length, FunctionDescriptions.Length, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.Integer, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.LengthReturnValueDescription),
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.LengthArgument1Name, FunctionArgumentDescriptions.LengthArgument1Description));

        public static readonly FunctionDescriptor Replace = new FunctionDescriptor(
            FunctionNames.Replace, FunctionDescriptions.Replace, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.ReplaceReturnValueDescription),
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.ReplaceArgument1Name, FunctionArgumentDescriptions.ReplaceArgument1Description),
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.ReplaceArgument2Name, FunctionArgumentDescriptions.ReplaceArgument2Description),
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.ReplaceArgument3Name, FunctionArgumentDescriptions.ReplaceArgument3Description));

        public static readonly FunctionDescriptor Contains = new FunctionDescriptor(
            FunctionNames.Contains, FunctionDescriptions.Contains, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, string.Empty),
                new ArgumentDescriptor(DataType.String, true, false, string.Empty, string.Empty),
                new ArgumentDescriptor(DataType.String, true, false, string.Empty, string.Empty));

        public static readonly FunctionDescriptor DoesNotContain = new FunctionDescriptor(
            FunctionNames.DoesNotContain, FunctionDescriptions.DoesNotContain, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.DoesNotContainReturnValueDescription),
                new ArgumentDescriptor(DataType.String, true, false, string.Empty, string.Empty),
                new ArgumentDescriptor(DataType.String, true, false, string.Empty, string.Empty));

        public static readonly FunctionDescriptor DoesNotBeginWith = new FunctionDescriptor(
            FunctionNames.DoesNotBeginWith, FunctionDescriptions.DoesNotBeginWith, FunctionCategories.Text, false,
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.DoesNotBeginWithReturnValueDescription),
                new ArgumentDescriptor(DataType.String, true, false, string.Empty, string.Empty),
                new ArgumentDescriptor(DataType.String, true, false, string.Empty, string.Empty));

        public static readonly FunctionDescriptor Filter = new FunctionDescriptor(
            FunctionNames.Filter, FunctionDescriptions.Filter, FunctionCategories.Miscellaneous, false,
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, FunctionArgumentDescriptions.FilterReturnValueDescription),
                new ArgumentDescriptor(DataType.Boolean, true, false, FunctionArgumentDescriptions.FilterArgument1Name, FunctionArgumentDescriptions.FilterArgument1Description));

        public static readonly FunctionDescriptor GetUserValue = new FunctionDescriptor(
            FunctionNames.GetUserValue, FunctionDescriptions.GetUserValue, FunctionCategories.UserContext, false,
                new ArgumentDescriptor(DataType.String, true, false, FunctionArgumentDescriptions.DefaultReturnValueName, string.Empty),
                new ArgumentDescriptor(DataType.String, true, false, string.Empty, string.Empty));

        public static readonly FunctionDescriptor GetUserValues = new FunctionDescriptor(
            FunctionNames.GetUserValues, FunctionDescriptions.GetUserValues, FunctionCategories.UserContext, false,
                new ArgumentDescriptor(DataType.String, true, true, FunctionArgumentDescriptions.DefaultReturnValueName, string.Empty),
                new ArgumentDescriptor(DataType.String, true, false, string.Empty, string.Empty));
    }
}
