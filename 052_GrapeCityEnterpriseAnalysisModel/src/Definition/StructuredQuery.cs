using System.Collections.Generic;
using System.Collections.ObjectModel;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Definition
{
    /// <summary>An item of a structured query; knows the item that holds it.</summary>
    public abstract class QueryItem
    {
    }

    /// <summary>
    /// A query built from a DQL statement: one hierarchy (base entity, groupings, filter and sort
    /// fields) and measure groups, with the parameters the expressions refer to.
    /// </summary>
    public class StructuredQuery
    {
        public bool Distinct { get; set; }

        public HierarchyCollection Hierarchies { get; } = new HierarchyCollection();

        public MeasureGroupCollection MeasureGroups { get; } = new MeasureGroupCollection();

        public Collection<Parameter> Parameters { get; } = new Collection<Parameter>();
    }

    public class Parameter
    {
        public string Name { get; set; }

        public object Value { get; set; }

        public DataType DataType { get; set; }

        public bool Nullable { get; set; }

        public bool AllowBlank { get; set; }
    }

    /// <summary>An expression of the query: a node reached over a path of relations.</summary>
    public class Expression : QueryItem
    {
        private ExpressionNode _node;

        public Expression()
        {
        }

        public Expression(string name, ExpressionNode node)
        {
            Name = name;
            Node = node;
        }

        private string _name;

        /// <summary>The name the expression is output under; empty when it has none.</summary>
        public string Name
        {
            get => _name ?? string.Empty;
            set => _name = value;
        }

        public ExpressionNode Node
        {
            get => _node;
            set
            {
                _node = value;
                if (_node != null)
                    _node.ParentExpr = this;
            }
        }

        public ExpressionPath Path { get; } = new ExpressionPath();

        public QueryItem ParentQueryItem { get; internal set; }

        public override string ToString() => Name ?? Node?.ToString();
    }

    /// <summary>The relations followed from the context entity to the entity of the expression.</summary>
    public class ExpressionPath : Collection<IRelation>
    {
    }

    public class Hierarchy : QueryItem
    {
        private Expression _filter;

        public Hierarchy()
        {
            Groupings = new GroupingCollection(this);
            SortFields = new SortFieldCollection(this);
        }

        public IEntity BaseEntity { get; set; }

        public Expression Filter
        {
            get => _filter;
            set
            {
                _filter = value;
                if (_filter != null)
                    _filter.ParentQueryItem = this;
            }
        }

        public GroupingCollection Groupings { get; }

        public SortFieldCollection SortFields { get; }
    }

    public class HierarchyCollection : Collection<Hierarchy>
    {
    }

    public class Grouping : QueryItem
    {
        public Grouping(string name, Expression expression)
        {
            Name = name;
            Expression = expression;
            if (expression != null)
                expression.ParentQueryItem = this;
        }

        public string Name { get; }

        public Expression Expression { get; }

        public Hierarchy Hierarchy { get; internal set; }
    }

    public class GroupingCollection : Collection<Grouping>
    {
        private readonly Hierarchy _hierarchy;

        internal GroupingCollection(Hierarchy hierarchy)
        {
            _hierarchy = hierarchy;
        }

        protected override void InsertItem(int index, Grouping item)
        {
            item.Hierarchy = _hierarchy;
            base.InsertItem(index, item);
        }
    }

    public class MeasureGroup : QueryItem
    {
        public MeasureGroup()
        {
            Measures = new MeasureCollection(this);
        }

        public IEntity BaseEntity { get; set; }

        public MeasureCollection Measures { get; }
    }

    public class MeasureGroupCollection : Collection<MeasureGroup>
    {
        public MeasureGroup CreateGroup() => new MeasureGroup();
    }

    public class MeasureCollection : Collection<Expression>
    {
        private readonly MeasureGroup _group;

        internal MeasureCollection(MeasureGroup group)
        {
            _group = group;
        }

        protected override void InsertItem(int index, Expression item)
        {
            item.ParentQueryItem = _group;
            base.InsertItem(index, item);
        }
    }

    /// <summary>Sorts the query by the measure at Index.</summary>
    public class SortField
    {
        public SortField(int index, Expression expression, SortDirection sortDirection)
        {
            Index = index;
            Expression = expression;
            SortDirection = sortDirection;
        }

        public int Index { get; }

        public Expression Expression { get; }

        public SortDirection SortDirection { get; }
    }

    public class SortFieldCollection : List<SortField>
    {
        public SortFieldCollection(Hierarchy hierarchy)
        {
            Hierarchy = hierarchy;
        }

        public Hierarchy Hierarchy { get; }
    }
}
