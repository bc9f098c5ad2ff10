/*
 * Holds the allowed values of an entity parameter as either a lookup reference or an explicit
 * value collection, never both at once.
 */
namespace GrapeCity.DataModel.SemanticModeling.Definition;

public class ValidValues
{
	private LookupReference? _lookupReference;
	private ParameterValueCollection? _values;
	internal EntityParameter? ParentParameter
	{
		get;
		set;
	}
	public LookupReference? LookupReference
	{
		get
		{
			return _lookupReference;
		}
		set
		{
			// Assigning null is always accepted, so clear the other property before switching
			// kinds; otherwise this throws InvalidOperationException.
			if (_values != null && value != null)
			{
				throw new InvalidOperationException("ValidValues should have exclusive state.");
			}
			_lookupReference = value;
		}
	}
	public ParameterValueCollection? Values
	{
		get
		{
			return _values;
		}
		set
		{
			if (_lookupReference != null && value != null)
			{
				throw new InvalidOperationException("ValidValues should have exclusive state.");
			}
			_values = value;
		}
	}
	/// <summary>
	/// Derived from ParentParameter, and null until a parent is set.
	/// </summary>
	public SemanticModel? SemanticModel
	{
		get
		{
			if (ParentParameter == null)
			{
				return null;
			}
			return ParentParameter.SemanticModel;
		}
		internal set
		{
			throw new NotSupportedException();
		}
	}
}
