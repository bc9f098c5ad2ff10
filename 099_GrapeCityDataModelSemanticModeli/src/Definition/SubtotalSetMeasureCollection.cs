/*
 * Keeps each measure item's SubtotalSet back-reference matching its membership. Items gain the
 * owning set on insert or replace, and lose it (set to null) on remove, replace or clear.
 */
using System.Collections.ObjectModel;
namespace GrapeCity.DataModel.SemanticModeling.Definition;
public class SubtotalSetMeasureCollection : Collection<SubtotalSetMeasureItem>
{
	private readonly SubtotalSet _subtotalSet;
	
	internal SubtotalSetMeasureCollection(SubtotalSet subtotalSet)
	{
		if (subtotalSet == null)
		{
			throw new ArgumentNullException(nameof(subtotalSet));
		}
		_subtotalSet = subtotalSet;
	}
	public void AddRange(IEnumerable<SubtotalSetMeasureItem> enumerable)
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
	protected override void InsertItem(int index, SubtotalSetMeasureItem item)
	{
		// The base insert runs first, so an out-of-range index throws before the item is linked.
		base.InsertItem(index, item);
		item.SubtotalSet = _subtotalSet;
	}
	protected override void RemoveItem(int index)
	{
		Items[index].SubtotalSet = null;
		base.RemoveItem(index);
	}
	protected override void SetItem(int index, SubtotalSetMeasureItem item)
	{
		Items[index].SubtotalSet = null;
		base.SetItem(index, item);
		item.SubtotalSet = _subtotalSet;
	}
}
