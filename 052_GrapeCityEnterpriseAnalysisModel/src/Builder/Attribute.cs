/*
 * Defines the expression tree that the query builder works with. Expression is the base for every
 * node and holds a required name, two flags and an accessibility depth, all fixed at construction
 * except the name. Attribute and Entity add a model item binding, and Entity requires one.
 * Function adds a function name and an ordered list of child expressions. ExpressionCollection
 * holds child expressions and prints them as a bracketed list, which Function.ToString reuses.
 * ComplexField extends Field with two sequences of field names.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Builder
{
    public sealed class Attribute : Expression
    {
        /// <summary>
        /// Unlike Entity, this binding is not null-checked, so an Attribute can exist without a
        /// bound model item.
        /// </summary>
        readonly IModelItem _binding;
        /// <summary>
        /// Each Attribute gets its own collection. It starts empty and callers fill it through
        /// Children.
        /// </summary>
        readonly ExpressionCollection _children = new ExpressionCollection();

        public Attribute(string name, bool isField, bool isAggregate, int accessibilityDepth, IModelItem binding)
            : base(name, isField, isAggregate, accessibilityDepth)
        {
            _binding = binding;
        }

        public IModelItem Binding
        {
            get { return _binding; }
        }

        public ExpressionCollection Children
        {
            get { return _children; }
        }

        public override string ToString()
        {
            return string.Format("Attr '{0}'", ExpressionName);
        }
    }
    public class ComplexField : Field
    {
        /// <summary>
        /// Both sequences are kept as passed, with no copy and no null check, so a deferred
        /// sequence is enumerated again on every read.
        /// </summary>
        readonly System.Collections.Generic.IEnumerable<string> _fields;
        readonly System.Collections.Generic.IEnumerable<string> _hiddenFields;

        public ComplexField(string name, System.Collections.Generic.IEnumerable<string> fields, System.Collections.Generic.IEnumerable<string> hiddenFields)
            : base(name)
        {
            _fields = fields;
            _hiddenFields = hiddenFields;
        }

        public System.Collections.Generic.IEnumerable<string> Fields
        {
            get { return _fields; }
        }

        public System.Collections.Generic.IEnumerable<string> HiddenFields
        {
            get { return _hiddenFields; }
        }
    }
    public sealed class Entity : Expression
    {
        readonly IModelItem _binding;

        public Entity(string name, bool isField, bool isAggregate, int accessibilityDepth, IModelItem binding)
            : base(name, isField, isAggregate, accessibilityDepth)
        {
            // Entity is the only expression type here that refuses a missing binding.
            if (binding == null)
            {
                throw new ArgumentNullException("binding");
            }

            _binding = binding;
        }

        public IModelItem Binding
        {
            get { return _binding; }
        }

        public override string ToString()
        {
            return string.Format("Entity [{0}]", ExpressionName);
        }
    }
    public class Expression
    {
        string _name;
        readonly bool _isField;
        readonly bool _isAggregate;
        readonly int _accessibilityDepth;

        public Expression(
            string name,
            bool isField,
            bool isAggregate,
            int accessibilityDepth)
        {
            // A null name is rejected, but an empty string is accepted.
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            _name = name;
            _isField = isField;
            _isAggregate = isAggregate;
            _accessibilityDepth = accessibilityDepth;
        }

        public string ExpressionName
        {
            get { return _name; }
            // The name is the only value that can change after construction, and only from code in
            // the same assembly.
            internal set { _name = value; }
        }

        public bool IsField
        {
            get { return _isField; }
        }

        public bool IsAggregate
        {
            get { return _isAggregate; }
        }

        public int AccessibilityDepth
        {
            get { return _accessibilityDepth; }
        }
    }
    public sealed class ExpressionCollection : Collection<Expression>
    {
        public override string ToString()
        {
            // Joins each child's ToString with commas. For example, one Attribute named Price
            // gives "[Attr 'Price']", and an empty collection gives "[]".
            return string.Format("[{0}]", string.Join(", ", this.Select(e => e.ToString()).ToArray()));
        }
    }
    public sealed class Function : Expression
    {
        readonly string _name;
        readonly ExpressionCollection _children;

        public Function(
            string name,
            bool isField,
            bool isAggregate,
            int accessibilityDepth,
            string functionName,
            System.Collections.Generic.IEnumerable<Expression> parameters)
            : base(name, isField, isAggregate, accessibilityDepth)
        {
            // An empty function name is rejected as well, also with ArgumentNullException.
            if (string.IsNullOrEmpty(functionName))
            {
                throw new ArgumentNullException("functionName");
            }

            _name = functionName;
            _children = new ExpressionCollection();

            // A null parameter sequence yields no children. Otherwise the items are copied into
            // this function's own collection, so later changes to the source sequence do not show
            // here.
            foreach (Expression e in parameters ?? new Expression[0])
            {
                _children.Add(e);
            }
        }

        public string FunctionName
        {
            get { return _name; }
        }

        public ExpressionCollection Children
        {
            get { return _children; }
        }

        public override string ToString()
        {
            // A function named Sum with one Attribute Price prints as "Sum([Attr 'Price'])". The
            // expression name passed to the base constructor does not appear.
            return string.Format("{0}({1})", FunctionName, Children);
        }
    }
}
