/*
 * Collects condition clauses in call order and renders them as one SQL-style fragment. Each clause
 * is an Expression, and its subclass changes only the connecting keyword; Where, And and Or all
 * append to the same list and return the builder for chaining.
 */
using System.Collections.Generic;
using System.Text;

namespace ServiceMonitor
{
    public class ConditionBuilder
    {
        private List<Expression> Expressions = new List<Expression>();


        private class Expression
        {
            public string Left;
            public string Operator;
            public object Right;

            public override string ToString()
            {
                // A clause renders as prefix, left, operator and right joined by single spaces;
                // Right uses its own ToString, so a string value appears without quotes and null
                // renders as nothing.
                return $"{GetCondition()} {Left} {Operator} {Right}";
            }

            public virtual string GetCondition()
            {
                return "";
            }
        }

        private class OrExpression : Expression
        {
            public override string GetCondition()
            {
                return " OR ";
            }
        }
        private class AndExpression : Expression
        {
            public override string GetCondition()
            {
                return " AND ";
            }
        }

        public ConditionBuilder Or(string left, string opt, object right)
        {
            Expressions.Add(new OrExpression() { Left = left, Right = right, Operator = opt });
            return this;
        }
        public ConditionBuilder Where(string left, string opt, object right)
        {
            Expressions.Add(new Expression() { Left = left, Right = right, Operator = opt });
            return this;
        }
        public ConditionBuilder And(string left, string opt, object right)
        {
            Expressions.Add(new AndExpression() { Left = left, Right = right, Operator = opt });
            return this;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach(var exp in Expressions)
            {
                // With a single string argument AppendJoin writes just that string, so clauses are
                // concatenated directly: Where("a","=",1).And("b",">",2) yields " a = 1 AND  b >
                // 2".
                sb.AppendJoin(" ", exp.ToString());
            }
            return sb.ToString();
        }
    }
}
