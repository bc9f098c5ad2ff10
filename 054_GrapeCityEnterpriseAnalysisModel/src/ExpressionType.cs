namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Common
{
    /// <summary>
    /// 표현식 종류
    /// </summary>
    public enum ExpressionType
    {
        /// <summary>
        /// 함수를 표현하는 항목.
        /// </summary>
        Function,

        /// <summary>
        /// 이항 연산자.
        /// </summary>
        BinaryOperator,

        /// <summary>
        /// 단항 연산자.
        /// </summary>
        UnaryOperator,

        /// <summary>
        /// 속성(열, column) 또는 컬렉션 속성(Collection Attribute).
        /// </summary>
        Attribute,

        /// <summary>
        /// PIVOT 구문에서 사용된 매개변수(parameter).
        /// </summary>
        Parameter,

        /// <summary>
        /// 상수
        /// </summary>
        Constant,

        /// <summary>
        /// Null
        /// </summary>
        Null = 6,

        /// <summary>
        /// An operator given by name (And, Or, +, …) over its arguments.
        /// </summary>
        Operator,

        /// <summary>
        /// Typed constants.
        /// </summary>
        Integer,
        DateTime,
        Boolean,
        ConstantTrue,
        ConstantFalse,

        /// <summary>
        /// A name still to be resolved (identifier, property path, reference).
        /// </summary>
        Ident,
        Property,
        Reference,

        /// <summary>
        /// A value, a list of values, or a nested expression.
        /// </summary>
        Value,
        ValueList,
        Expression,
        FUNCTION,
        WHERE_FILTER,
        NUMBER,
        PARAMETER,
        STRING,
        BOOLEAN,

        // Other spellings of the same kinds.
        Column = Attribute,
        COLUMN = Attribute,
        ATTRIBUTE_WHERE = Attribute,
        Const = Constant,
        String = Constant,
        Literal = Constant,
        Func = Function,
        Param = Parameter,
        Variable = Parameter,
        Binary = BinaryOperator,
        Unary = UnaryOperator,
        SingleOperate = UnaryOperator
    }
}
