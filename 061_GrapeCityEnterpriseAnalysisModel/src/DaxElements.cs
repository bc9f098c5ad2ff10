/*
 * Defines the nodes of a DAX query tree: an abstract base holding a Value, a Parent link and an
 * ordered Elements list, plus one subclass per JsonDaxType that fixes its DaxType and carries its
 * own kind enum. Builders create nodes, passing an optional parent to the constructor, and attach
 * children through Helper.AddRelationAndElements. Clone rebuilds a node from its kind and Value by
 * calling its constructor without a parent. Only expression and table nodes also clone their
 * children; every other node comes back with an empty Elements list.
 */
using System.Linq;
using System.Collections.Generic;
using System;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    internal class DaxConstantElement : DaxElementBase
    {
        public override JsonDaxType DaxType { get; set; } = JsonDaxType.Constant;
        public DaxConstantElement(object value, IDaxElement parent = null) : base(value, parent)
        {
        }

        public override IDaxElement Clone()
        {
            // The copy refers to the same Value object, gets no Parent, and does not copy
            // Elements.
            return new DaxConstantElement(Value);
        }
    }
    internal abstract class DaxElementBase : IDaxElement
    {
        public abstract IDaxElement Clone();

        public virtual JsonDaxType DaxType { set; get; }
        public IDaxElement Parent { get; set; }
        public object Value { get; set; }
        /// <summary>
        /// Starts as an empty list, so new nodes can be appended without a null check. The public
        /// setter can still replace it, even with null, which is why Clone tests Elements?.Any().
        /// </summary>
        public List<IDaxElement> Elements { get; set; } = new List<IDaxElement>();

        protected DaxElementBase(object value, IDaxElement parent = null)
        {
            // A null value is stored as DBNull.Value, so a freshly constructed element never holds
            // a null Value and later Value.ToString() calls do not throw.
            Value = value == null ? DBNull.Value : value;
            Parent = parent;
        }
    }
    internal class DaxExpressionElement : DaxElementBase
    {
        public JsonDaxExpressionType JsonDaxExpressionType { get; set; }
        public override JsonDaxType DaxType { get; set; } = JsonDaxType.Expression;
        /// <summary>
        /// Clone does not copy this dictionary, so a cloned expression starts with it empty.
        /// </summary>
        public Dictionary<string, DaxExpressionElement> DaxVarElements { get; set; } = new Dictionary<string, DaxExpressionElement>();

        public DaxExpressionElement(JsonDaxExpressionType daxExpressionType, object value, IDaxElement parent = null) : base(value, parent)
        {
            JsonDaxExpressionType = daxExpressionType;
        }

        public override IDaxElement Clone()
        {
            var result = new DaxExpressionElement(JsonDaxExpressionType, Value);
            // Children are cloned recursively, each through its own Clone, so the copy gets a new
            // subtree instead of sharing child nodes. A null entry in Elements stays null in the
            // copy.
            if (Elements?.Any() == true)
            {
                Helper.AddRelationAndElements(result,
                    Elements.Select(x => x?.Clone()).ToArray());
            }
            return result;
        }
    }

    internal class DaxFilterExpressionElement : DaxElementBase
    {
        public JsonDaxFilterExpressionType JsonDaxFilterExpressionType { get; set; }
        public override JsonDaxType DaxType { get; set; } = JsonDaxType.FilterExpression;
        public DaxFilterExpressionElement(JsonDaxFilterExpressionType daxFilterExpressionType, object value, IDaxElement parent = null) : base(value, parent)
        {
            JsonDaxFilterExpressionType = daxFilterExpressionType;
        }

        public override IDaxElement Clone()
        {
            return new DaxFilterExpressionElement(JsonDaxFilterExpressionType, Value);
        }
    }

    internal class DaxGroupByColumnNameElement : DaxElementBase
    {
        public JsonDaxGroupByColumnNameType DaxGroupByColumnNameType { get; set; }
        public override JsonDaxType DaxType { get; set; } = JsonDaxType.GroupByColumnName;
        public DaxGroupByColumnNameElement(JsonDaxGroupByColumnNameType daxGroupByColumnNameType, object value, IDaxElement parent = null) : base(value, parent)
        {
            DaxGroupByColumnNameType = daxGroupByColumnNameType;
        }

        public override IDaxElement Clone()
        {
            return new DaxGroupByColumnNameElement(DaxGroupByColumnNameType, Value);
        }
    }

    internal class DaxNameElement : DaxElementBase
    {
        public JsonDaxNameType DaxNameType { get; set; }
        public override JsonDaxType DaxType { get; set; } = JsonDaxType.Name;
        public DaxNameElement(JsonDaxNameType daxNameType, object value, IDaxElement parent = null) : base(value, parent)
        {
            DaxNameType = daxNameType;
        }

        public override IDaxElement Clone()
        {
            return new DaxNameElement(DaxNameType, Value);
        }
    }

    internal class DaxOrderByElement : DaxElementBase
    {
        public override JsonDaxType DaxType { get; set; } = JsonDaxType.OrderBy;
        public DaxOrderByElement(object value, IDaxElement parent = null) : base(value, parent)
        {
        }

        public override IDaxElement Clone()
        {
            return new DaxOrderByElement(Value);
        }
    }

    internal class DaxTableElement : DaxElementBase
    {
        public override JsonDaxType DaxType { get; set; }
        public JsonTableType JsonTableType { get; set; }
        public DaxTableElement(JsonTableType tableType, object value, IDaxElement parent = null) : base(value, parent)
        {
            JsonTableType = tableType;
        }

        public override IDaxElement Clone()
        {
            var result = new DaxTableElement(JsonTableType, Value);
            // Uses the same recursive child copy as DaxExpressionElement.Clone, carrying over
            // JsonTableType and Value.
            if (Elements?.Any() == true)
            {
                Helper.AddRelationAndElements(result,
                   Elements.Select(x => x?.Clone()).ToArray());
            }
            return result;
        }
    }
}
