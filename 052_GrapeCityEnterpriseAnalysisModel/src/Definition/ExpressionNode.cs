using System;
using System.Collections;
using System.Collections.ObjectModel;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Definition
{
    /// <summary>The node of an expression: a function call, attribute, literal, parameter or sort.</summary>
    public abstract class ExpressionNode : QueryItem
    {
        public Expression ParentExpr { get; internal set; }
    }

    public class FunctionNode : ExpressionNode
    {
        public FunctionNode()
        {
            Arguments = new ArgumentCollection(this);
        }

        public string FunctionName { get; set; }

        public ArgumentCollection Arguments { get; }

        public override string ToString() => FunctionName;
    }

    public class ArgumentCollection : Collection<Expression>
    {
        private readonly FunctionNode _function;

        internal ArgumentCollection(FunctionNode function)
        {
            _function = function;
        }

        protected override void InsertItem(int index, Expression item)
        {
            if (item != null)
                item.ParentQueryItem = _function;
            base.InsertItem(index, item);
        }
    }

    public class AttributeReferenceNode : ExpressionNode
    {
        public AttributeReferenceNode(IEntity entity, IAttribute attribute)
        {
            Entity = entity;
            Attribute = attribute;
        }

        public IEntity Entity { get; }

        public IAttribute Attribute { get; }

        public override string ToString() => Attribute?.Name;
    }

    public class LiteralNode : ExpressionNode
    {
        private DataType? _dataType;

        public object Value { get; set; }

        public bool IsArray => Value is IEnumerable && !(Value is string || Value is byte[]);

        /// <summary>The type given, else the type of the value (of its items for an array).</summary>
        public DataType DataType
        {
            get
            {
                if (_dataType.HasValue)
                    return _dataType.Value;
                var value = Value;
                if (IsArray)
                {
                    foreach (var item in (IEnumerable)value)
                        return GetDataType(item);
                    return DataType.Unidentified;
                }
                return GetDataType(value);
            }
            set => _dataType = value;
        }

        private static DataType GetDataType(object value)
        {
            switch (value == null || value == DBNull.Value ? TypeCode.Empty : Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Boolean: return DataType.Boolean;
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64: return DataType.Integer;
                case TypeCode.Single:
                case TypeCode.Double: return DataType.Float;
                case TypeCode.Decimal: return DataType.Decimal;
                case TypeCode.DateTime: return DataType.DateTime;
                case TypeCode.Char:
                case TypeCode.String: return DataType.String;
                case TypeCode.Empty: return DataType.Unidentified;
                default: return value is byte[] ? DataType.Binary : value is Guid ? DataType.Guid : DataType.Unidentified;
            }
        }

        public override string ToString() => Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public class ParameterReferenceNode : ExpressionNode
    {
        public ParameterReferenceNode(Parameter parameter)
        {
            Parameter = parameter;
        }

        public Parameter Parameter { get; }

        public string ParameterName => Parameter?.Name;

        public override string ToString() => ParameterName;
    }

    public class SortExpressionNode : ExpressionNode
    {
        public SortExpressionNode(Expression expression, SortDirection direction)
        {
            Expression = expression;
            Direction = direction;
            if (expression != null)
                expression.ParentQueryItem = this;
        }

        public Expression Expression { get; }

        public SortDirection Direction { get; }
    }
}
