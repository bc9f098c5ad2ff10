using GrapeCity.DataModel.SemanticModeling.Serialization;

namespace GrapeCity.DataModel.SemanticModeling.Definition;

/// <summary>
/// A query against a semantic model: hierarchies of groupings with their details, measure
/// groups, calculated attributes and parameters.
/// </summary>
public class SemanticQuery
{
	public SemanticQuery()
	{
		XmlNamespaces = new List<XmlNamespace> { XmlNamespace.SemanticModelNamespace };
		Hierarchies = new HierarchyCollection(this);
		MeasureGroups = new MeasureGroupCollection(this);
		CalculatedAttributes = new CalculatedAttributeCollection(this);
		Parameters = new ParameterCollection();
	}

	public SemanticQuery(SemanticModel semanticModel) : this()
	{
		SemanticModel = semanticModel;
	}

	public SemanticModel? SemanticModel { get; set; }

	public List<XmlNamespace> XmlNamespaces { get; }

	public HierarchyCollection Hierarchies { get; }

	public MeasureGroupCollection MeasureGroups { get; }

	public CalculatedAttributeCollection CalculatedAttributes { get; }

	public ParameterCollection Parameters { get; }

	public bool EnableDrillthrough { get; set; }

	public Grouping? FindGrouping(string? name)
	{
		return Hierarchies.SelectMany(h => h.Groupings).FirstOrDefault(g => g.Name == name);
	}

	/// <summary>
	/// Finds a measure of a measure group by its name.
	/// </summary>
	public Expression? FindMeasure(string? name)
	{
		return MeasureGroups.SelectMany(m => m.Measures).FirstOrDefault(m => m.Name == name);
	}
}

/// <summary>
/// An object of a semantic query.
/// </summary>
public abstract class SemanticQueryItem
{
	public abstract SemanticQuery? SemanticQuery { get; internal set; }
}

public class Hierarchy : SemanticQueryItem
{
	private Expression? _filter;

	public Hierarchy()
	{
		Groupings = new GroupingCollection(this);
		SortFields = new SortFieldCollection(this);
	}

	public override SemanticQuery? SemanticQuery { get; internal set; }

	public Guid BaseEntityId { get; set; }

	public Entity? BaseEntity
	{
		get { return BaseEntityId == Guid.Empty ? null : SemanticQuery?.SemanticModel?.FindItem(BaseEntityId) as Entity; }
		set { BaseEntityId = value == null ? Guid.Empty : value.Id; }
	}

	public GroupingCollection Groupings { get; }

	public Expression? Filter
	{
		get { return _filter; }
		set
		{
			_filter = value;
			if (value != null) value.Owner = this;
		}
	}

	public SortFieldCollection SortFields { get; }
}

public class HierarchyCollection : ModelCollection<Hierarchy>
{
	private readonly SemanticQuery? _query;

	public HierarchyCollection()
	{
	}

	internal HierarchyCollection(SemanticQuery query)
	{
		_query = query;
	}

	protected override void Attach(Hierarchy item, bool attach)
	{
		if (_query != null)
		{
			item.SemanticQuery = attach ? _query : null;
		}
	}
}

public class Grouping : SemanticQueryItem
{
	private Expression? _expression;

	public Grouping()
	{
		Details = new DetailCollection(this);
	}

	public Hierarchy? Hierarchy { get; internal set; }

	public override SemanticQuery? SemanticQuery
	{
		get { return Hierarchy?.SemanticQuery; }
		internal set { throw new NotSupportedException(); }
	}

	public string? Name { get; set; }

	public Expression? Expression
	{
		get { return _expression; }
		set
		{
			_expression = value;
			if (value != null) value.Owner = this;
		}
	}

	public DetailCollection Details { get; }
}

public class GroupingCollection : ModelCollection<Grouping>
{
	private readonly Hierarchy? _hierarchy;

	public GroupingCollection()
	{
	}

	internal GroupingCollection(Hierarchy hierarchy)
	{
		_hierarchy = hierarchy;
	}

	protected override void Attach(Grouping item, bool attach)
	{
		if (_hierarchy != null)
		{
			item.Hierarchy = attach ? _hierarchy : null;
		}
	}
}

public class DetailCollection : ModelCollection<Expression>
{
	private readonly object? _owner;

	public DetailCollection()
	{
	}

	internal DetailCollection(object owner)
	{
		_owner = owner;
	}

	protected override void Attach(Expression item, bool attach)
	{
		if (_owner != null)
		{
			item.Owner = attach ? _owner : null;
		}
	}
}

public class MeasureGroup : SemanticQueryItem
{
	public MeasureGroup()
	{
		Measures = new MeasureCollection(this);
		SubtotalSets = new SubtotalSetCollection(this);
	}

	public SubtotalSetCollection SubtotalSets { get; }

	public override SemanticQuery? SemanticQuery { get; internal set; }

	public Guid BaseEntityId { get; set; }

	public Entity? BaseEntity
	{
		get { return BaseEntityId == Guid.Empty ? null : SemanticQuery?.SemanticModel?.FindItem(BaseEntityId) as Entity; }
		set { BaseEntityId = value == null ? Guid.Empty : value.Id; }
	}

	public MeasureCollection Measures { get; }
}

public class MeasureGroupCollection : ModelCollection<MeasureGroup>
{
	private readonly SemanticQuery? _query;

	public MeasureGroupCollection()
	{
	}

	internal MeasureGroupCollection(SemanticQuery query)
	{
		_query = query;
	}

	protected override void Attach(MeasureGroup item, bool attach)
	{
		if (_query != null)
		{
			item.SemanticQuery = attach ? _query : null;
		}
	}
}

public class MeasureCollection : DetailCollection
{
	public MeasureCollection()
	{
	}

	internal MeasureCollection(MeasureGroup measureGroup) : base(measureGroup)
	{
	}
}

public class SortField
{
	private Expression? _expression;

	public Hierarchy? Hierarchy { get; internal set; }

	public int FieldOrder { get; set; }

	public string? FieldName { get; set; }

	public SortDirection SortDirection { get; set; }

	/// <summary>
	/// The grouping, detail or measure expression named by FieldName, unless one was set.
	/// </summary>
	public Expression? Expression
	{
		set { _expression = value; }
		get
		{
			if (_expression != null)
			{
				return _expression;
			}
			if (Hierarchy == null)
			{
				return null;
			}
			foreach (var grouping in Hierarchy.Groupings)
			{
				if (grouping.Name == FieldName && grouping.Expression != null)
				{
					return grouping.Expression;
				}
				var detail = grouping.Details.FirstOrDefault(d => d.Name == FieldName);
				if (detail != null)
				{
					return detail;
				}
			}
			return Hierarchy.SemanticQuery?.FindMeasure(FieldName);
		}
	}
}

public class SortFieldCollection : ModelCollection<SortField>
{
	private readonly Hierarchy? _hierarchy;

	public SortFieldCollection()
	{
	}

	public SortFieldCollection(Hierarchy hierarchy)
	{
		_hierarchy = hierarchy;
	}

	/// <summary>
	/// Points the sort fields sorting by one expression at another.
	/// </summary>
	public void Replace(Expression oldExpression, Expression newExpression)
	{
		foreach (var sortField in this.Items)
		{
			if (ReferenceEquals(sortField.Expression, oldExpression))
			{
				sortField.Expression = newExpression;
			}
		}
	}

	protected override void Attach(SortField item, bool attach)
	{
		if (_hierarchy != null)
		{
			item.Hierarchy = attach ? _hierarchy : null;
		}
	}
}

public class SubtotalSet : SemanticQueryItem
{
	public SubtotalSet()
	{
		Groupings = new SubtotalSetGroupingCollection(this);
		Measures = new SubtotalSetMeasureCollection(this);
	}

	public MeasureGroup? MeasureGroup { get; internal set; }

	public override SemanticQuery? SemanticQuery
	{
		get { return MeasureGroup?.SemanticQuery; }
		internal set { throw new NotSupportedException(); }
	}

	public SubtotalSetGroupingCollection Groupings { get; }

	public SubtotalSetMeasureCollection Measures { get; }
}

public class SubtotalSetCollection : ModelCollection<SubtotalSet>
{
	private readonly MeasureGroup? _measureGroup;

	public SubtotalSetCollection()
	{
	}

	internal SubtotalSetCollection(MeasureGroup measureGroup)
	{
		_measureGroup = measureGroup;
	}

	protected override void Attach(SubtotalSet item, bool attach)
	{
		if (_measureGroup != null)
		{
			item.MeasureGroup = attach ? _measureGroup : null;
		}
	}
}

/// <summary>
/// A parameter of a semantic query.
/// </summary>
public class Parameter
{
	public string? Name { get; set; }

	public DataType DataType { get; set; }

	public bool Nullable { get; set; }

	public bool AllowBlank { get; set; }

	public Cardinality Cardinality { get; set; }

	public Expression? DefaultValueExpression { get; set; }

	public object? Value { get; set; }
}

public class ParameterCollection : ModelCollection<Parameter>
{
	public Parameter? Find(string name)
	{
		return this.Items.FirstOrDefault(p => p.Name == name);
	}
}
