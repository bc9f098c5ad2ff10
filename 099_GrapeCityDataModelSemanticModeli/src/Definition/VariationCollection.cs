/*
 * Holds an attribute's variations. While a member is in the list, its VariationOf points at the
 * owning attribute, and it is reset to null once the member is removed, replaced or cleared.
 */
using System.Collections.ObjectModel;

namespace GrapeCity.DataModel.SemanticModeling.Definition;

public class VariationCollection : Collection<Attribute>
{
	private readonly Attribute _attribute;
	internal VariationCollection(Attribute attribute)
	{
		if (attribute == null)
		{
			throw new ArgumentNullException(nameof(attribute));
		}
		_attribute = attribute;
	}
	public void AddRange(IEnumerable<Attribute> enumerable)
	{
		foreach (var item in enumerable)
		{
			Add(item);
		}
	}
	protected override void ClearItems()
	{
		foreach (var item in Items)
		{
			item.VariationOf = null;
		}
		base.ClearItems();
	}
	protected override void InsertItem(int index, Attribute item)
	{
		base.InsertItem(index, item);
		item.VariationOf = _attribute;
	}
	protected override void RemoveItem(int index)
	{
		Items[index].VariationOf = null;
		base.RemoveItem(index);
	}
	protected override void SetItem(int index, Attribute item)
	{
		Items[index].VariationOf = null;
		base.SetItem(index, item);
		item.VariationOf = _attribute;
	}
	/// <summary>
	/// Returns the first variation whose Name equals the given name by ordinal, case-sensitive
	/// string equality, or null if none matches.
	/// </summary>
	public Attribute? Find(string name)
	{
		return this.Items.FirstOrDefault((variation) => name == variation.Name);
	}
}
