using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder
{
    /// <summary>
    /// A field of a SqlNode: its name, whether it is an output field or hidden, its table alias
    /// and alias, and how deep in the tree it may be referenced from.
    /// </summary>
    abstract class SqlExpression
    {
        private int _accessibilityDepth;

        protected SqlExpression(string fieldName, bool isField)
        {
            FieldName = fieldName;
            IsField = isField;
            TableAlias = string.Empty;
            Alias = fieldName;
        }

        public string FieldName { get; }

        public bool IsField { get; set; }

        public bool IsHidden { get; set; }

        public DataType DataType { get; set; }

        public string TableAlias { get; set; }

        public string Alias { get; set; }

        internal int AccessibilityDepth { get => IsField ? int.MaxValue : _accessibilityDepth; set => _accessibilityDepth = value; }
    }

    class SqlExpressionCollection : Collection<SqlExpression>
    {
        public bool Contains(IAttribute attribute)
        {
            return Find(attribute) != null;
        }

        public SqlColumn Find(IAttribute attribute)
        {
            return Items.OfType<SqlColumn>().FirstOrDefault(column => column.Column == attribute);
        }

        public SqlCustomColumn Find(Builder.Expression expression)
        {
            return Items.OfType<SqlCustomColumn>().FirstOrDefault(column => column.Expression == expression);
        }
    }

    /// <summary>An entity (table) of the SQL tree with its fields, joined children and parameters.</summary>
    class SqlNode
    {
        public SqlNode(IEntity table, bool containsNonConstantFields)
        {
            Table = table ?? throw new ArgumentNullException(nameof(table));
            ContainsNonConstantFields = containsNonConstantFields;
        }

        public IEntity Table { get; }
        public bool ContainsNonConstantFields { get; }
        public SqlExpressionCollection Fields { get; } = new SqlExpressionCollection();
        public SqlRelationCollection Children { get; } = new SqlRelationCollection();
        public IList<SqlNodeParameter> Parameters { get; } = new List<SqlNodeParameter>();
        public SqlExpression SecurityFilter { get; internal set; }
        public string Alias { get; set; }
    }

    class SqlFunction : SqlExpression
    {
        internal SqlFunction(string fieldName, bool isField, string functionName, bool isAggregate)
            : base(fieldName, isField)
        {
            FunctionName = functionName;
            IsAggregate = isAggregate;
        }

        public string FunctionName { get; }
        public bool IsAggregate { get; }
        public SqlExpressionCollection Fields { get; } = new SqlExpressionCollection();
    }

    class SqlColumn : SqlExpression
    {
        internal SqlColumn(string fieldName, bool isField, IAttribute column)
            : base(fieldName, isField)
        {
            Column = column ?? throw new ArgumentNullException(nameof(column));
            AccessibilityDepth = int.MaxValue;
            DataType = column.DataType;
        }

        public IAttribute Column { get; }
        public string DbColumnName => Column.DbColumnName;
        public bool IsNullable => Column.Nullable;
        public bool MustUseAlias { get; set; }
    }

    class SqlCustomColumn : SqlExpression
    {
        private SqlExpression _field;

        internal SqlCustomColumn(string fieldName, bool isField, Builder.Expression expression) : base(fieldName, isField)
        {
            Expression = expression;
            AccessibilityDepth = int.MaxValue;
        }

        internal Builder.Expression Expression { get; }
        public SqlExpression UnderlayingField { get => _field; set { _field = value; DataType = _field.DataType; } }
        public bool IsNullable { get; set; }
    }

    class SqlLiteral : SqlExpression
    {
        public SqlLiteral(string fieldName, bool isField, DataType dataType, object value)
            : base(fieldName, isField)
        {
            DataType = dataType;
            Value = value;
        }

        public bool IsArray => Value is IEnumerable && !(Value is string || Value is byte[]);
        public object Value { get; }

        public string GetValue(LiteralFormatter formatter) => formatter.Format(DataType, Value)[0];

        public string[] GetValues(LiteralFormatter formatter) => formatter.Format(DataType, Value);
    }

    class SqlNull : SqlExpression
    {
        public SqlNull(string fieldName, bool isField) : base(fieldName, isField)
        {
        }
    }
}
