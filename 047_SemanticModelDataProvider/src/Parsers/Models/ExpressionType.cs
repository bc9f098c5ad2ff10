/*
 * Names seven kinds of expression: functions, binary and unary operators, attributes, parameters,
 * constants and null.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace SemanticModelDataProvider.Parsers.Models
{
    public enum ExpressionType
    {
        Function,
        BinaryOperator,
        UnaryOperator,
        Attribute,
        Parameter,
        Constant,
        Null,
    }
}
