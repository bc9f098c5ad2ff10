/*
 * Defines the nodes of a query tree: an Expression hierarchy (attributes, entities, function
 * calls, literals, nulls and parameter references) and the Node class that holds a binding with
 * its expressions, child roles and named parameters. Every expression carries a name, field and
 * aggregate flags and an accessibility depth, which are fixed by the base constructor; only the
 * name can be changed later, and only from inside the assembly. Function and Attribute nest
 * further expressions in an ExpressionCollection, so a tree of expressions can hang off each Node.
 * Each ToString override builds a short readable form, and ExpressionCollection joins those forms
 * so a whole tree can be printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Querying
{
    /// <summary>
    /// Expression bound to a Binding that can also hold nested expressions; its Children collection
    /// starts empty and callers fill it through the getter.
    /// </summary>
    public sealed class Attribute : Expression
    {
        #region Public members

        public Attribute(
            string name,
            bool isField,
            bool isAggregate,
            int accessibilityDepth,
            Binding binding)
            : base(name, isField, isAggregate, accessibilityDepth)
        {
            _binding = binding;
        }

        public Binding Binding
        {
            get { return _binding; }
        }

        public ExpressionCollection Children
        {
            get { return _children; }
        }

        /// <summary>
        /// For ExpressionName "Amount" this gives "Attr 'Amount'".
        /// </summary>
        public override string ToString()
        {
            return string.Format("Attr '{0}'", this.ExpressionName);
        }
        #endregion
        #region Private members

        readonly Binding _binding;
        readonly ExpressionCollection _children = new ExpressionCollection();

        #endregion
    }

    public class ComplexField : Field
    {
        #region Public members

        /// <summary>
        /// Both sequences are stored as given and are not enumerated or copied here, so they are
        /// read lazily by whoever uses the properties.
        /// </summary>
        public ComplexField(String name, System.Collections.Generic.IEnumerable<String> fields, System.Collections.Generic.IEnumerable<String> hiddenFields)
            : base(name)
        {
            _fields = fields;
            _hiddenFields = hiddenFields;
        }

        public System.Collections.Generic.IEnumerable<String> Fields
        {
            get { return _fields; }
        }

        public System.Collections.Generic.IEnumerable<String> HiddenFields
        {
            get { return _hiddenFields; }
        }

        #endregion
        #region Private members
        readonly System.Collections.Generic.IEnumerable<String> _fields, _hiddenFields;

        #endregion
    }

    public sealed class Entity : Expression
    {
        #region Public members

        /// <summary>
        /// Unlike Attribute, an Entity refuses a null binding and throws before anything is stored.
        /// </summary>
        public Entity(
            string name,
            bool isField,
            bool isAggregate,
            int accessibilityDepth,
            Binding binding)
            : base(name, isField, isAggregate, accessibilityDepth)
        {
            if (binding == null)
                throw new ArgumentNullException("binding");
            _binding = binding;
        }

        public Binding Binding
        {
            get { return _binding; }
        }

        public override string ToString()
        {
            return string.Format("Entity [{0}]", this.ExpressionName);
        }
        #endregion
        #region Private members

        readonly Binding _binding;

        #endregion
    }


    /// <summary>
    /// Base of every query tree expression; the flags and depth are readonly, while the name stays
    /// writable within the assembly.
    /// </summary>
    public class Expression
    {
        #region Public members

        public Expression(
            string name,
            bool isField,
            bool isAggregate,
            int accessibilityDepth)
        {
            // A null name is rejected, but an empty string is accepted.
            if (name == null)
                throw new ArgumentNullException("name");
            _name = name;
            _isField = isField;
            _isAggregate = isAggregate;
            _accessibilityDepth = accessibilityDepth;
        }

        public string ExpressionName
        {
            get { return _name; }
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

        #endregion
        #region Private members

        string _name;
        readonly bool _isField;
        readonly bool _isAggregate;
        readonly int _accessibilityDepth;

        #endregion
    }


    /// <summary>
    /// Ordered, mutable list of expressions whose text form is the children's texts in square
    /// brackets.
    /// </summary>
    public sealed class ExpressionCollection : System.Collections.ObjectModel.Collection<Querying.Expression>
    {
        public override string ToString()
        {
            // Two children, an Attr "A" and a Null, print as "[Attr 'A', Null]"; an empty
            // collection prints as "[]".
            return string.Format("[{0}]", string.Join(", ", this.Select(e => e.ToString()).ToArray()));
        }
    }

    /// <summary>
    /// Function call expression: its FunctionName is kept separate from the base ExpressionName,
    /// and its arguments live in Children.
    /// </summary>
    public sealed class Function : Expression
    {
        #region Public members

        public Function(
            string name,
            bool isField,
            bool isAggregate,
            int accessibilityDepth,
            string functionName,
            IEnumerable<Expression> parameters)
            : base(name, isField, isAggregate, accessibilityDepth)
        {
            // Both null and empty names throw ArgumentNullException here, since
            // string.IsNullOrEmpty covers both.
            if (string.IsNullOrEmpty(functionName))
                throw new ArgumentNullException("functionName");

            _name = functionName;
            _children = new ExpressionCollection();

            // Arguments are copied into a fresh collection in order, so later changes to the
            // passed sequence do not reach Children; a null sequence yields no arguments.
            foreach (Expression expr in parameters ?? new Expression[]{})
                _children.Add(expr);

        }

        public string FunctionName
        {
            get { return _name; }
        }

        public ExpressionCollection Children
        {
            get { return _children; }
        }

        /// <summary>
        /// Children prints with its own brackets, so Sum with one argument Attr "X" prints as
        /// "Sum([Attr 'X'])".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}({1})", this.FunctionName, this.Children);
        }
        #endregion
        #region Private members

        readonly string _name;
        readonly ExpressionCollection _children;

        #endregion
    }

    public sealed class Literal : Expression
    {
        #region Public members

        public Literal(
            string name,
            bool isField,
            bool isAggregate,
            int accessibilityDepth,
            DataType dataType,
            object value)
            : base(name, isField, isAggregate, accessibilityDepth)
        {
            _dataType = dataType;
            _value = value;
        }

        public DataType DataType
        {
            get { return _dataType; }
        }

        public object Value
        {
            get { return _value; }
        }

        /// <summary>
        /// The value is written first and the data type second, so a value of 5 prints as "5:"
        /// followed by the data type's text.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{1}:{0}", this.DataType, this.Value);
        }

        #endregion
        #region Private members

        readonly DataType _dataType;
        readonly object _value;

        #endregion
    }

    /// <summary>
    /// A binding together with the expressions selected from it, its child roles, its parameters,
    /// an optional security filter expression and a data binding flag.
    /// </summary>
    public sealed class Node
    {
        #region Public members

        public Node(Binding binding)
        {
            // A null binding throws before any collection is created, so a constructed Node always
            // has non-null Binding, Expressions, Children and Parameters.
            if (binding == null)
                throw new ArgumentNullException("binding");
            _binding = binding;
            _expressions = new ExpressionCollection();
            _children = new RoleCollection();
            _parameters = new System.Collections.Generic.List<NodeParameter>();
        }


        public Binding Binding
        {
            get { return _binding; }
        }

        public System.Collections.Generic.IList<NodeParameter> Parameters
        {
            get { return _parameters; }
        }

        public ExpressionCollection Expressions
        {
            get { return _expressions; }
        }

        public RoleCollection Children
        {
            get { return _children; }
        }
        public bool ContainsDataBinding { get; set; }
        public Expression SecurityFilter { get; set; }

        /// <summary>
        /// The copy keeps only the binding and the parameter list: Expressions and Children start
        /// empty, and ContainsDataBinding and SecurityFilter keep their defaults. The same
        /// NodeParameter objects are added, and they have setters, so changing one through the copy
        /// also changes it in the original.
        /// </summary>
        public Node Clone()
        {
            var ret = new Node(_binding);

            foreach (var param in this.Parameters)
                ret.Parameters.Add(param);

            return ret;
        }

        public override string ToString()
        {
            return "Table " + this.Binding.Name;
        }

        #endregion
        #region Private members

        readonly Binding _binding;
        readonly ExpressionCollection _expressions;
        readonly RoleCollection _children;
        readonly System.Collections.Generic.IList<NodeParameter> _parameters;

        #endregion
    }

    /// <summary>
    /// Mutable pair of a name and the expression assigned to it.
    /// </summary>
    public sealed class NodeParameter
    {
        #region Public members

        public string Name { get; set; }
        public Expression Expression { get; set; }

        #endregion
    }

    public sealed class Null : Expression
    {
        #region Public members

        public Null(
            string name,
            bool isField,
            bool isAggregate,
            int accessibilityDepth)
            : base(name, isField, isAggregate, accessibilityDepth)
        { }

        public override string ToString()
        {
            return "Null";
        }

        #endregion
    }

    /// <summary>
    /// The base flags are always passed as false, so a parameter reference is never a field or an
    /// aggregate; its name, data type, nullability and blank handling all come from the wrapped
    /// semantic parameter.
    /// </summary>
    public sealed class Parameter : Expression
    {
        #region Public members

        public Parameter(
            string name,
            int accessibilityDepth,
          GrapeCity.DataModel.SemanticModeling.Definition.Parameter parameter
            )
            : base(name, false, false, accessibilityDepth)
        {
            // A null parameter throws, so the delegating properties below can read it without
            // checks.
            if (parameter == null)
                throw new ArgumentNullException("parameter");

            _parameter = parameter;
        }

        public GrapeCity.DataModel.SemanticModeling.Definition.Parameter SemanticParameter
        {
            get
            {
                return _parameter;
            }
        }

        public string ParameterName
        {
            get { return _parameter.Name; }
        }

        public DataType DataType
        {
            get { return _parameter.DataType; }
        }

        public bool Nullable
        {
            get { return _parameter.Nullable; }
        }

        public bool AllowBlank
        {
            get { return _parameter.AllowBlank; }
        }

        public override string ToString()
        {
            return "@" + this.ParameterName;
        }

        #endregion
        #region Private members

        readonly GrapeCity.DataModel.SemanticModeling.Definition.Parameter _parameter;

        #endregion
    }
}
