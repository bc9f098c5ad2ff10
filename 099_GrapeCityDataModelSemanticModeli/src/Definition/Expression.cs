namespace GrapeCity.DataModel.SemanticModeling.Definition;

/// <summary>
/// An expression of the model: a node reached through a path of roles.
/// </summary>
public class Expression : SemanticQueryItem
{
	private ExpressionNode? _node;

	public Expression()
	{
		Path = new ExpressionPath(this);
		CustomProperties = new CustomPropertyCollection();
	}

	public Expression(string? name, ExpressionNode? node) : this()
	{
		Name = name;
		Node = node;
	}

	private string? _name;

	/// <summary>
	/// The name the expression is output under; empty when it has none.
	/// </summary>
	public string Name
	{
		get { return _name ?? string.Empty; }
		set { _name = value; }
	}

	public ExpressionNode? Node
	{
		get { return _node; }
		set
		{
			_node = value;
			if (_node != null)
			{
				_node.Expression = this;
			}
		}
	}

	public ExpressionPath Path { get; }

	public CustomPropertyCollection CustomProperties { get; }

	/// <summary>
	/// The object the expression belongs to: an attribute, a query, a query item or the
	/// function node whose argument it is.
	/// </summary>
	public object? Owner { get; internal set; }

	public SemanticModel? SemanticModel
	{
		get
		{
			switch (Owner)
			{
				case SemanticModelItem item: return item.SemanticModel;
				case SemanticQuery query: return query.SemanticModel;
				case ExpressionNode node: return node.Expression?.SemanticModel;
				case Expression expression: return expression.SemanticModel;
				case SemanticQueryItem queryItem: return queryItem.SemanticQuery?.SemanticModel;
				case EntityParameter parameter: return parameter.SemanticModel;
				default: return null;
			}
		}
	}

	public override SemanticQuery? SemanticQuery
	{
		get
		{
			switch (Owner)
			{
				case SemanticQuery query: return query;
				case SemanticQueryItem queryItem: return queryItem.SemanticQuery;
				default: return null;
			}
		}
		internal set { Owner = value; }
	}

	/// <summary>
	/// The query item holding the expression, if any.
	/// </summary>
	public SemanticQueryItem? ParentSemanticQueryItem
	{
		get { return Owner as SemanticQueryItem; }
	}

	public override string ToString()
	{
		return Name.Length > 0 ? Name : (Node != null ? Node.ToString() : string.Empty)!;
	}
}

public class ExpressionPath : ModelCollection<RolePathItem>
{
	private readonly object? _owner;

	public ExpressionPath()
	{
	}

	internal ExpressionPath(object owner)
	{
		_owner = owner;
	}

	protected override void Attach(RolePathItem item, bool attach)
	{
		if (_owner != null)
		{
			item.Owner = attach ? _owner : null;
		}
	}
}

public class RolePathItem
{
	public RolePathItem()
	{
	}

	public RolePathItem(Role role)
	{
		Role = role;
	}

	public Guid RoleId { get; set; }

	private Role? _role;

	/// <summary>
	/// The expression or attribute reference whose path holds the item.
	/// </summary>
	internal object? Owner { get; set; }

	public Role? Role
	{
		get
		{
			if (_role == null && RoleId != Guid.Empty)
			{
				var model = Owner switch
				{
					Expression expression => expression.SemanticModel,
					AttributeReference reference => reference.Entity?.SemanticModel,
					_ => null
				};
				_role = model?.FindItem(RoleId) as Role;
			}
			return _role;
		}
		set
		{
			_role = value;
			RoleId = value == null ? Guid.Empty : value.Id;
		}
	}

}

public abstract class ExpressionNode : SemanticQueryItem
{
	public Expression? Expression { get; internal set; }

	public override SemanticQuery? SemanticQuery
	{
		get { return Expression?.SemanticQuery; }
		internal set { throw new NotSupportedException(); }
	}

	protected SemanticModel? SemanticModel
	{
		get { return Expression?.SemanticModel; }
	}
}

public class AttributeReferenceNode : ExpressionNode
{
	private Attribute? _attribute;
	private Expression? _calculatedAttribute;
	private string? _calculatedAttributeName;

	public AttributeReferenceNode()
	{
	}

	public AttributeReferenceNode(Attribute attribute)
	{
		Attribute = attribute;
	}

	public AttributeReferenceNode(Expression calculatedAttribute)
	{
		CalculatedAttribute = calculatedAttribute;
	}

	public Guid AttributeId { get; set; }

	public Attribute? Attribute
	{
		get
		{
			if (_attribute == null && AttributeId != Guid.Empty)
			{
				_attribute = SemanticModel?.FindItem(AttributeId) as Attribute;
			}
			return _attribute;
		}
		set
		{
			_attribute = value;
			AttributeId = value == null ? Guid.Empty : value.Id;
		}
	}

	/// <summary>
	/// A calculated attribute of the query, found by its name.
	/// </summary>
	public Expression? CalculatedAttribute
	{
		get
		{
			if (_calculatedAttribute == null && _calculatedAttributeName != null)
			{
				_calculatedAttribute = Expression?.SemanticQuery?.CalculatedAttributes.FirstOrDefault(a => a.Name == _calculatedAttributeName);
			}
			return _calculatedAttribute;
		}
		set
		{
			_calculatedAttribute = value;
			_calculatedAttributeName = value?.Name;
		}
	}

	public string? CalculatedAttributeName
	{
		get { return _calculatedAttribute != null ? _calculatedAttribute.Name : _calculatedAttributeName; }
		set
		{
			_calculatedAttributeName = value;
			_calculatedAttribute = null;
		}
	}

	public override string ToString()
	{
		return Attribute?.Name ?? CalculatedAttributeName ?? AttributeId.ToString();
	}
}

public class EntityReferenceNode : ExpressionNode
{
	private Entity? _entity;

	public EntityReferenceNode()
	{
	}

	public EntityReferenceNode(Entity entity)
	{
		Entity = entity;
	}

	public Guid EntityId { get; set; }

	public Entity? Entity
	{
		get
		{
			if (_entity == null && EntityId != Guid.Empty)
			{
				_entity = SemanticModel?.FindItem(EntityId) as Entity;
			}
			return _entity;
		}
		set
		{
			_entity = value;
			EntityId = value == null ? Guid.Empty : value.Id;
		}
	}

	public override string ToString()
	{
		return Entity?.Name ?? EntityId.ToString();
	}
}

public class FunctionNode : ExpressionNode
{
	public FunctionNode()
	{
		Arguments = new ArgumentCollection(this);
	}

	public FunctionNode(string functionName) : this()
	{
		FunctionName = functionName;
	}

	public string? FunctionName { get; set; }

	public ArgumentCollection Arguments { get; }

	public override string ToString()
	{
		return FunctionName + "(" + string.Join(", ", Arguments.Select(a => a.ToString())) + ")";
	}
}

public class ArgumentCollection : ModelCollection<Expression>
{
	private readonly FunctionNode? _functionNode;

	public ArgumentCollection()
	{
	}

	internal ArgumentCollection(FunctionNode functionNode)
	{
		_functionNode = functionNode;
	}

	protected override void Attach(Expression item, bool attach)
	{
		if (_functionNode != null)
		{
			item.Owner = attach ? _functionNode : null;
		}
	}
}

public class LiteralNode : ExpressionNode
{
	public LiteralNode()
	{
	}

	public LiteralNode(object? value)
	{
		Value = value;
	}

	private DataType? _dataType;

	public object? Value { get; set; }

	public bool IsArray
	{
		get { return Value is Array && !(Value is byte[]); }
	}

	/// <summary>
	/// The data type of the value (of its items for an array).
	/// </summary>
	public DataType DataType
	{
		set { _dataType = value; }
		get
		{
			if (_dataType.HasValue)
			{
				return _dataType.Value;
			}
			var value = Value;
			if (IsArray)
			{
				var type = value!.GetType().GetElementType()!;
				return GetDataType(Type.GetTypeCode(type), type);
			}
			return value == null ? DataType.Null : GetDataType(Type.GetTypeCode(value.GetType()), value.GetType());
		}
	}

	private static DataType GetDataType(TypeCode typeCode, Type type)
	{
		switch (typeCode)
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
			default: return type == typeof(byte[]) ? DataType.Binary : DataType.Null;
		}
	}

	public override string ToString()
	{
		return Value == null ? "null" : Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture)!;
	}
}

public class NullNode : ExpressionNode
{
	public override string ToString()
	{
		return "null";
	}
}

public class ParameterReferenceNode : ExpressionNode
{
	private Parameter? _parameter;

	public ParameterReferenceNode()
	{
	}

	public ParameterReferenceNode(Parameter parameter)
	{
		Parameter = parameter;
	}

	public string? ParameterName { get; set; }

	public Parameter? Parameter
	{
		get
		{
			if (_parameter == null && ParameterName != null)
			{
				_parameter = Expression?.SemanticQuery?.Parameters.FirstOrDefault(p => p.Name == ParameterName);
			}
			return _parameter;
		}
		set
		{
			_parameter = value;
			ParameterName = value?.Name;
		}
	}

	public override string ToString()
	{
		return "@" + ParameterName;
	}
}

/// <summary>
/// A reference to an attribute reached through a path of roles.
/// </summary>
public class AttributeReference
{
	private Attribute? _attribute;

	public AttributeReference()
	{
		Path = new AttributeReferencePath(this);
	}

	public AttributeReference(Attribute attribute) : this()
	{
		Attribute = attribute;
	}

	public Guid AttributeId { get; set; }

	public AttributeReferencePath Path { get; }

	public Entity? Entity { get; internal set; }

	public Attribute? Attribute
	{
		get
		{
			if (_attribute == null && AttributeId != Guid.Empty)
			{
				_attribute = Entity?.SemanticModel?.FindItem(AttributeId) as Attribute;
			}
			return _attribute;
		}
		set
		{
			_attribute = value;
			AttributeId = value == null ? Guid.Empty : value.Id;
		}
	}

	/// <summary>
	/// The path as the model editor reads it back: the role ids, then the attribute id, joined by
	/// "/" (only the attribute id for a direct attribute).
	/// </summary>
	public override string ToString()
	{
		return string.Join("/", Path.Select(p => p.RoleId.ToString()).Append(AttributeId.ToString()));
	}
}

public class AttributeReferencePath : ExpressionPath
{
	public AttributeReferencePath()
	{
	}

	internal AttributeReferencePath(AttributeReference owner) : base(owner)
	{
	}
}

public class AttributeReferenceCollection : ModelCollection<AttributeReference>
{
	private readonly Entity? _entity;

	public AttributeReferenceCollection()
	{
	}

	internal AttributeReferenceCollection(Entity entity)
	{
		_entity = entity;
	}

	protected override void Attach(AttributeReference item, bool attach)
	{
		if (_entity != null)
		{
			item.Entity = attach ? _entity : null;
		}
	}
}

public class SortAttribute
{
	private AttributeReference? _attributeReference;

	internal Entity? Entity { get; set; }

	public AttributeReference? AttributeReference
	{
		get { return _attributeReference; }
		set
		{
			_attributeReference = value;
			if (value != null && Entity != null) value.Entity = Entity;
		}
	}

	public SortDirection SortDirection { get; set; }
}

public class SortAttributeCollection : ModelCollection<SortAttribute>
{
	private readonly Entity? _entity;

	public SortAttributeCollection()
	{
	}

	internal SortAttributeCollection(Entity entity)
	{
		_entity = entity;
	}

	protected override void Attach(SortAttribute item, bool attach)
	{
		if (_entity != null)
		{
			item.Entity = attach ? _entity : null;
			if (item.AttributeReference != null)
				item.AttributeReference.Entity = item.Entity;
		}
	}
}

public class EntityParameter
{
	private ValidValues? _validValues;
	private Expression? _value;
	private Expression? _defaultValue;

	public EntityParameter()
	{
		Id = Guid.NewGuid();
	}

	public Guid Id { get; set; }

	public string? Name { get; set; }

	public DataType Type { get; set; }

	public string? Prompt { get; set; }

	public bool? AllowNull { get; set; }

	public Expression? Value
	{
		get { return _value; }
		set
		{
			_value = value;
			if (value != null) value.Owner = this;
		}
	}

	public Expression? DefaultValue
	{
		get { return _defaultValue; }
		set
		{
			_defaultValue = value;
			if (value != null) value.Owner = this;
		}
	}

	public ValidValues? ValidValues
	{
		get { return _validValues; }
		set
		{
			_validValues = value;
			if (value != null) value.ParentParameter = this;
		}
	}

	public Entity? ParentEntity { get; set; }

	public SemanticModel? SemanticModel
	{
		get { return ParentEntity?.SemanticModel; }
	}
}

public class EntityParameterCollection : ModelCollection<EntityParameter>
{
}

public class ParameterValue
{
	public Expression? Value { get; set; }

	public Expression? Label { get; set; }
}

public class ParameterValueCollection : ModelCollection<ParameterValue>
{
}

/// <summary>
/// Valid values of an entity parameter taken from the values of an attribute.
/// </summary>
public class LookupReference
{
	/// <summary>
	/// The attribute whose values are offered.
	/// </summary>
	public AttributeReference? Reference { get; set; }

	private Guid _baseEntityId;

	/// <summary>
	/// The entity the reference's path starts from: the one set, else the reference's entity,
	/// the entity of the path's first role, or of the attribute when the path is empty.
	/// </summary>
	public Guid BaseEntityId
	{
		get
		{
			if (_baseEntityId != Guid.Empty || Reference == null)
			{
				return _baseEntityId;
			}
			var firstRole = Reference.Path.Count > 0 ? Reference.Path[0].Role : null;
			return (Reference.Entity ?? firstRole?.Entity ?? Reference.Attribute?.Entity)?.Id ?? Guid.Empty;
		}
		set { _baseEntityId = value; }
	}

	internal ValidValues? ParentValidValues { get; set; }
}

public class CalculatedAttributeCollection : ModelCollection<Expression>
{
	private readonly SemanticQuery? _query;

	public CalculatedAttributeCollection()
	{
	}

	internal CalculatedAttributeCollection(SemanticQuery query)
	{
		_query = query;
	}

	protected override void Attach(Expression item, bool attach)
	{
		if (_query != null)
		{
			item.Owner = attach ? _query : null;
		}
	}
}

/// <summary>
/// Names an attribute used by a command: its entity's name and its own.
/// </summary>
public class AttributeInfo
{
	public AttributeInfo(string? entityName, string? attributeName)
	{
		EntityName = entityName;
		AttributeName = attributeName;
	}

	public string? EntityName { get; }

	public string? AttributeName { get; }
}
