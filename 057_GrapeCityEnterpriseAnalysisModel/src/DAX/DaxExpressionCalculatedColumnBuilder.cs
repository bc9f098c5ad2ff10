using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DAX
{
    /// <summary>
    /// Members take implicit values from their order (Function is 0), so inserting or reordering
    /// changes any stored numeric values.
    /// </summary>
    public enum DaxExpressionType
    {
        Function,
        BinaryOperator,
        UnaryOperator,
        Attribute,
        Parameter,
        Constant,
        TableName,
        VariableName,
        MeasureName,
        Null,

        // Kinds the engine and the JSON-to-DAX builder name that the parser does not produce.
        Integer,
        Boolean,
        Date,
        DaxFunction,
        AllCols,
        Empty,
        Error,
        IDT,
        Text,
        AggregateName,

        // Other spellings of the same kinds.
        PlaceHolder = Null,
        Identity = Constant,
        Long = Integer,
        EntityName = TableName,
        Table = TableName,
        TableExpression = TableName,
        FunctionName = Function,
        Unknown = Function,
        Operator = BinaryOperator,
        CompareOperator = BinaryOperator,
        OperandSeparator = BinaryOperator,
        Column = Attribute,
        COLUMN = Attribute,
        Property = Attribute,
        AttributeName = Attribute,
        Name = Attribute,
        Table_Column = Attribute,
        Variable = VariableName,
        String = Constant,
        STRING = Constant,
        StringConstant = Constant,
        Const = Constant,
        Value = Constant,
        NumberConstant = Integer
    }

    /// <summary>
    /// Every name is lowercase; keep new entries lowercase so they stay consistent with the rest.
    /// </summary>
    public static class FunctionNames
    {
        public const string Values = "values";
        public const string AddColumns = "addcolumns";
        public const string Summarize = "summarize";
        public const string SummarizeColumns = "summarizecolumns";
        public const string Calculate = "calculate";
        public const string Filter = "filter";

        public const string Sum = "sum";
        public const string SumX = "sumx";

        public const string Count = "count";
        public const string CountA = "counta";
        public const string CountAX = "countax";

        public const string Average = "average";
        public const string AverageA = "averagea";
        public const string AverageX = "averagex";
    }

    /// <summary>
    /// Pairs a column name with the parsed expression that computes it.
    /// </summary>
    public interface ICalculatedColumn
    {
        string Name { get; }
        DaxExpressionItem Expression { get; }
    }

    public interface ICalculatedEntity
    {
        string Name { get; }
        IEnumerable<ICalculatedColumn> CalculatedColumns { get; }
    }

    /// <summary>
    /// Returns a read-only map, so callers cannot add or remove entities through it.
    /// </summary>
    public interface ICalculatedExpressionBuilder
    {
        IReadOnlyDictionary<string, ICalculatedEntity> BuildCalculatedColumns();
    }
}
