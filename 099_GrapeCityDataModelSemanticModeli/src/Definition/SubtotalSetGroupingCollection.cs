/*
 * Keeps each grouping item's SubtotalSet back-reference in step with membership. Inserting or
 * replacing an item points it at the owning set, and removing, replacing or clearing detaches the
 * outgoing items by setting it to null.
 */
using System.Collections.ObjectModel;

namespace GrapeCity.DataModel.SemanticModeling.Definition;

public class SubtotalSetGroupingCollection : Collection<SubtotalSetGroupingItem>
{
	private readonly SubtotalSet _subtotalSet;
	
	internal SubtotalSetGroupingCollection(SubtotalSet subtotalSet)
	{
		if (subtotalSet == null)
		{
			throw new ArgumentNullException(nameof(subtotalSet));
		}
		_subtotalSet = subtotalSet;
	}
	public void AddRange(IEnumerable<SubtotalSetGroupingItem> enumerable)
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
			item.SubtotalSet = null;
		}
		base.ClearItems();
	}
	protected override void InsertItem(int index, SubtotalSetGroupingItem item)
	{
		base.InsertItem(index, item);
		item.SubtotalSet = _subtotalSet;
	}
	protected override void RemoveItem(int index)
	{
		Items[index].SubtotalSet = null;
		base.RemoveItem(index);
	}
	protected override void SetItem(int index, SubtotalSetGroupingItem item)
	{
		// The outgoing item is detached before the replacement is stored. Replacing an item with
		// itself leaves it attached, because the new link is set last.
		Items[index].SubtotalSet = null;
		base.SetItem(index, item);
		item.SubtotalSet = _subtotalSet;
	}
}
