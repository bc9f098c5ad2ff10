using System.Globalization;
using GrapeCity.DataModel.SemanticModeling.Serialization;

namespace GrapeCity.DataModel.SemanticModeling.Definition;

/// <summary>
/// The semantic model: entities with their fields, perspectives and the data source view they
/// are bound to.
/// </summary>
public class SemanticModel
{
	public SemanticModel(DataSourceView dataSourceView) : this()
	{
		DataSourceView = dataSourceView;
	}

	public SemanticModel()
	{
		Id = Guid.NewGuid();
		XmlNamespaces = new List<XmlNamespace>();
		Entities = new EntityCollection(this);
		Perspectives = new PerspectiveCollection(this);
		CustomProperties = new CustomPropertyCollection();
	}

	public Guid Id { get; set; }

	public string? Name { get; set; }

	public string? Description { get; set; }

	public string? Version { get; set; }

	public CultureInfo? Culture { get; set; }

	public bool IsReadOnly { get; set; }

	public List<XmlNamespace> XmlNamespaces { get; }

	public EntityCollection Entities { get; }

	public PerspectiveCollection Perspectives { get; }

	public DataSourceView DataSourceView { get; set; }

	public CustomPropertyCollection CustomProperties { get; }

	/// <summary>
	/// Finds an entity, field or perspective of the model by its ID.
	/// </summary>
	public SemanticModelItem? FindItem(Guid id)
	{
		foreach (var entity in Entities)
		{
			if (entity.Id == id)
			{
				return entity;
			}
			foreach (var field in entity.Fields)
			{
				if (field.Id == id)
				{
					return field;
				}
				if (field is Attribute attribute)
				{
					foreach (var variation in attribute.Variations)
					{
						if (variation.Id == id)
						{
							return variation;
						}
					}
				}
			}
		}
		return Perspectives.FirstOrDefault(p => p.Id == id);
	}

	public T? FindItem<T>(Guid id) where T : SemanticModelItem
	{
		return FindItem(id) as T;
	}

	public Entity? FindEntity(string name)
	{
		return Entities.FirstOrDefault(e => e.Name == name);
	}
}

public class EntityCollection : ModelCollection<Entity>
{
	private readonly SemanticModel? _model;

	public EntityCollection()
	{
	}

	internal EntityCollection(SemanticModel model)
	{
		_model = model;
	}

	public Entity? Find(string name)
	{
		return this.Items.FirstOrDefault(e => e.Name == name);
	}

	protected override void Attach(Entity item, bool attach)
	{
		if (_model != null)
		{
			item.SemanticModel = attach ? _model : null;
		}
	}
}

public class PerspectiveCollection : ModelCollection<Perspective>
{
	private readonly SemanticModel? _model;

	public PerspectiveCollection()
	{
	}

	internal PerspectiveCollection(SemanticModel model)
	{
		_model = model;
	}

	protected override void Attach(Perspective item, bool attach)
	{
		if (_model != null)
		{
			item.SemanticModel = attach ? _model : null;
		}
	}
}

/// <summary>
/// A named object of the model with an ID.
/// </summary>
public abstract class SemanticModelItem
{
	private SemanticModel? _semanticModel;

	protected SemanticModelItem()
	{
		Id = Guid.NewGuid();
		CustomProperties = new CustomPropertyCollection();
	}

	public Guid Id { get; set; }

	public virtual string? Name { get; set; }

	public string? Description { get; set; }

	public bool Hidden { get; set; }

	public CustomPropertyCollection CustomProperties { get; }

	/// <summary>
	/// The model holding the item: set on entities and perspectives, taken from the parent for
	/// the rest.
	/// </summary>
	public virtual SemanticModel? SemanticModel
	{
		get { return _semanticModel; }
		internal set { _semanticModel = value; }
	}

	public override string ToString()
	{
		return Name ?? base.ToString()!;
	}
}

/// <summary>
/// A model item bound to an object of the data source view.
/// </summary>
public abstract class BindableItem : SemanticModelItem
{
	public Binding? Binding { get; set; }
}

public class Entity : BindableItem
{
	public Entity(string name) : this()
	{
		Name = name;
	}

	public Entity()
	{
		Fields = new FieldCollection(this);
		IdentifyingAttributes = new AttributeReferenceCollection(this);
		DefaultDetailAttributes = new AttributeReferenceCollection(this);
		DefaultAggregateAttributes = new AttributeReferenceCollection(this);
		SortAttributes = new SortAttributeCollection(this);
		SecurityFilters = new AttributeReferenceCollection(this);
		Parameters = new EntityParameterCollection();
	}

	public string? CollectionName { get; set; }

	public InstanceSelectionType InstanceSelection { get; set; }

	public bool IsLookup { get; set; }

	public bool DisjointInheritance { get; set; }

	public Inheritance? Inheritance { get; set; }

	public FieldCollection Fields { get; }

	public AttributeReferenceCollection IdentifyingAttributes { get; }

	public AttributeReferenceCollection DefaultDetailAttributes { get; }

	public AttributeReferenceCollection DefaultAggregateAttributes { get; }

	public SortAttributeCollection SortAttributes { get; }

	public AttributeReferenceCollection SecurityFilters { get; }

	private AttributeReference? _defaultSecurityFilter;

	public AttributeReference? DefaultSecurityFilter
	{
		get { return _defaultSecurityFilter; }
		set
		{
			_defaultSecurityFilter = value;
			if (value != null) value.Entity = this;
		}
	}

	public EntityParameterCollection Parameters { get; }

	public FieldList<Attribute> Attributes
	{
		get { return new FieldList<Attribute>(Fields.OfType<Attribute>()); }
	}

	public FieldList<Role> Roles
	{
		get { return new FieldList<Role>(Fields.OfType<Role>()); }
	}
}

/// <summary>
/// A list of the attributes or roles of an entity, looked up by name.
/// </summary>
public class FieldList<T> : List<T> where T : Field
{
	public FieldList(IEnumerable<T> fields) : base(fields)
	{
	}

	public T? Find(string name)
	{
		return this.FirstOrDefault(f => f.Name == name);
	}
}

public class FieldCollection : ModelCollection<Field>
{
	private readonly Entity? _entity;

	public FieldCollection()
	{
	}

	internal FieldCollection(Entity entity)
	{
		_entity = entity;
	}

	public Field? Find(string name)
	{
		return this.Items.FirstOrDefault(f => f.Name == name);
	}

	public Field? Find(Guid id)
	{
		return this.Items.FirstOrDefault(f => f.Id == id);
	}

	public bool Contains(string name)
	{
		return Find(name) != null;
	}

	protected override void Attach(Field item, bool attach)
	{
		if (_entity != null)
		{
			item.Entity = attach ? _entity : null;
		}
	}
}

/// <summary>
/// A member of an entity: an attribute or a role.
/// </summary>
public abstract class Field : BindableItem
{
	private Entity? _entity;

	/// <summary>
	/// The entity holding the field; for a variation, the entity of the attribute it varies.
	/// </summary>
	public Entity? Entity
	{
		get { return _entity ?? (this as Attribute)?.VariationOf?.Entity; }
		internal set { _entity = value; }
	}

	public override SemanticModel? SemanticModel
	{
		get { return Entity?.SemanticModel; }
		internal set { }
	}
}

public class Attribute : Field
{
	private Expression? _expression;

	public Attribute(string name) : this()
	{
		Name = name;
	}

	public Attribute(Guid id, string name) : this(name)
	{
		Id = id;
	}

	public Attribute()
	{
		Variations = new VariationCollection(this);
	}

	public DataType DataType { get; set; }

	public LogicalDataType LogicalDataType { get; set; }

	public bool Nullable { get; set; }

	public bool SupportsNull { get; set; }

	public bool SupportsBlank { get; set; }

	public Expression? Expression
	{
		get { return _expression; }
		set
		{
			_expression = value;
			if (_expression != null)
			{
				_expression.Owner = this;
			}
		}
	}

	public bool IsAggregate { get; set; }

	/// <summary>
	/// True when the value is calculated by an expression rather than read from a column of the
	/// entity or a related one.
	/// </summary>
	public bool IsCalculateField
	{
		get { return Expression?.Node != null && !(Expression.Node is AttributeReferenceNode); }
	}

	/// <summary>
	/// Aggregate for an aggregate over related rows; Table for a value read from the entity's own
	/// table; Record for any other value of one row (a related column or a calculation).
	/// </summary>
	public AttributeType AttributeType
	{
		get
		{
			if (IsAggregate)
			{
				return AttributeType.Aggregate;
			}
			return Binding is ColumnBinding ? AttributeType.Table : AttributeType.Record;
		}
	}

	public bool IsFilter { get; set; }

	public SortDirection SortDirection { get; set; }

	public int Width { get; set; }

	public Alignment Alignment { get; set; }

	public string? Format { get; set; }

	public CultureInfo? DataCulture { get; set; }

	public bool DiscourageGrouping { get; set; }

	public bool EnableDrillthrough { get; set; }

	public AttributeContextualName ContextualName { get; set; }

	public bool OmitSecurityFilters { get; set; }

	public Guid DefaultAggregateAttributeId { get; set; }

	public Attribute? DefaultAggregateAttribute
	{
		get { return DefaultAggregateAttributeId == Guid.Empty ? null : SemanticModel?.FindItem(DefaultAggregateAttributeId) as Attribute; }
		set { DefaultAggregateAttributeId = value == null ? Guid.Empty : value.Id; }
	}

	public ValueSelection ValueSelection { get; set; }

	public VariationCollection Variations { get; }

	/// <summary>
	/// The attribute this one is a variation of.
	/// </summary>
	public Attribute? VariationOf { get; internal set; }

	public override SemanticModel? SemanticModel
	{
		get { return Entity?.SemanticModel ?? VariationOf?.SemanticModel; }
		internal set { }
	}
}

public class Role : Field
{
	public Role(string name) : this()
	{
		Name = name;
	}

	public Role()
	{
		HiddenFields = new HiddenFieldCollection();
	}

	private string? _name;

	/// <summary>
	/// A role with no name of its own is named after what it leads to: the related entity for
	/// a single instance, its collection name for many.
	/// </summary>
	public override string? Name
	{
		get { return _name ?? DefaultName; }
		set { _name = value; }
	}

	private string? DefaultName
	{
		get
		{
			var entity = RelatedEntity;
			if (entity == null)
			{
				return null;
			}
			switch (Cardinality)
			{
				case Cardinality.Many:
				case Cardinality.OptionalMany:
				case Cardinality.ZeroOrMany:
				case Cardinality.OneToMany:
				case Cardinality.MultipleStrict:
					return entity.CollectionName ?? entity.Name;
				default:
					return entity.Name;
			}
		}
	}

	public bool IsDefaultName(string? name)
	{
		return name != null && name == DefaultName;
	}

	public Linguistics? Linguistics { get; set; }

	public Guid RelatedRoleId { get; set; }

	/// <summary>
	/// The role at the other end of the relation.
	/// </summary>
	public Role? RelatedRole
	{
		get { return RelatedRoleId == Guid.Empty ? null : SemanticModel?.FindItem(RelatedRoleId) as Role; }
		set { RelatedRoleId = value == null ? Guid.Empty : value.Id; }
	}

	/// <summary>
	/// The entity the role leads to.
	/// </summary>
	public Entity? RelatedEntity
	{
		get { return RelatedRole?.Entity; }
	}

	public Cardinality Cardinality { get; set; }

	/// <summary>
	/// How many instances of the related entity one instance reaches through the role.
	/// </summary>
	public Multiplicity To
	{
		get
		{
			switch (Cardinality)
			{
				case Cardinality.One:
				case Cardinality.OneToOne:
				case Cardinality.ManyToOne:
				case Cardinality.ExactlyOne:
					return new Multiplicity(1, 1);
				case Cardinality.OptionalOne:
				case Cardinality.ZeroOrOne:
				case Cardinality.OneToZeroOrOne:
				case Cardinality.ApproximateToOne:
					return new Multiplicity(0, 1);
				case Cardinality.ManyRequired:
				case Cardinality.OneOrMore:
					return new Multiplicity(1, int.MaxValue);
				default:
					return new Multiplicity(0, int.MaxValue);
			}
		}
	}

	/// <summary>
	/// Composition when the role always reaches one related instance, Aggregation when at most
	/// one, Association when many.
	/// </summary>
	public RoleType RoleType
	{
		get
		{
			var to = To;
			if (to.Max > 1)
			{
				return RoleType.Association;
			}
			return to.Min == 1 ? RoleType.Composition : RoleType.Aggregation;
		}
	}

	public RoleContextualName ContextualName { get; set; }

	public HiddenFieldCollection HiddenFields { get; }

	public bool Preferred { get; set; }

	public Recursion? Recursion { get; set; }

	public bool PromoteLookup { get; set; }

	public bool ExpandInline { get; set; }
}

public class Linguistics
{
	public string? SingularName { get; set; }

	public string? PluralName { get; set; }
}

public class Recursion
{
	public Recursion()
	{
	}

	public Recursion(bool recursive, bool includeSelf)
	{
		Recursive = recursive;
		IncludeSelf = includeSelf;
	}

	public bool Recursive { get; set; }

	public bool IncludeSelf { get; set; }
}

public class Inheritance
{
	public Guid InheritsFromEntityId { get; set; }

	public Binding? Binding { get; set; }
}

public class HiddenFieldCollection : ModelCollection<FieldFolderItem>
{
}

public class FieldFolderItem
{
	private Field? _field;

	public Guid FieldId { get; set; }

	/// <summary>
	/// The field set through this item; setting it sets FieldId.
	/// </summary>
	public Field? Field
	{
		get { return _field; }
		set
		{
			_field = value;
			FieldId = value == null ? Guid.Empty : value.Id;
		}
	}
}

/// <summary>
/// The lower and upper bound of a number of instances.
/// </summary>
public struct Multiplicity
{
	public Multiplicity(int min, int max)
	{
		Min = min;
		Max = max;
	}

	public int Min { get; }

	public int Max { get; }
}

public enum RoleType
{
	Association,
	Aggregation,
	Composition
}

public enum AttributeType
{
	Table,
	Record,
	Aggregate
}

public class Perspective : SemanticModelItem
{
	public Perspective()
	{
		Items = new ItemCollection();
	}

	public ItemCollection Items { get; }
}

public class ItemCollection : ModelCollection<ModelItem>
{
}

/// <summary>
/// An entry of a perspective: the ID of the entity or field it shows.
/// </summary>
public class ModelItem
{
	public ModelItem()
	{
	}

	public ModelItem(SemanticModelItem item)
	{
		ItemId = item.Id;
	}

	public Guid ItemId { get; set; }
}

public class CustomProperty
{
	public CustomProperty()
	{
	}

	public CustomProperty(string name, object? value)
	{
		Name = name;
		Value = value;
	}

	public string? Name { get; set; }

	/// <summary>
	/// The namespace of a qualified name; null for a plain name.
	/// </summary>
	public XmlNamespace? XmlNamespace { get; set; }

	public DataType DataType { get; set; }

	public object? Value { get; set; }
}

public class CustomPropertyCollection : ModelCollection<CustomProperty>
{
	public CustomProperty? Find(string name)
	{
		return this.Items.FirstOrDefault(p => p.Name == name);
	}
}

/// <summary>
/// The binding of a model object to an object of the data source view.
/// </summary>
public abstract class Binding
{
	protected Binding(BindingType bindingType)
	{
		BindingType = bindingType;
	}

	protected Binding(BindingType bindingType, string name) : this(bindingType)
	{
		Name = name;
	}

	public BindingType BindingType { get; }

	public BindingType Type
	{
		get { return BindingType; }
	}

	public string? Name { get; set; }
}

public class ColumnBinding : Binding
{
	public ColumnBinding() : base(BindingType.Column)
	{
	}

	public ColumnBinding(string name) : base(BindingType.Column, name)
	{
	}
}

public class RelationBinding : Binding
{
	public RelationBinding() : base(BindingType.Relation)
	{
	}

	public RelationBinding(string name, RelationEnd relationEnd) : base(BindingType.Relation, name)
	{
		RelationEnd = relationEnd;
	}

	public RelationEnd RelationEnd { get; set; }
}
