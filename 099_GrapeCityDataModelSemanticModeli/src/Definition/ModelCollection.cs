using System.Collections.ObjectModel;

namespace GrapeCity.DataModel.SemanticModeling.Definition;

/// <summary>
/// A list of model objects that tells each item which object holds it.
/// </summary>
public abstract class ModelCollection<T> : Collection<T> where T : class
{
	public void AddRange(IEnumerable<T> enumerable)
	{
		if (enumerable == null)
		{
			return;
		}
		foreach (var item in enumerable)
		{
			Add(item);
		}
	}

	public T? Find(Func<T, bool> predicate)
	{
		return this.Items.FirstOrDefault(predicate);
	}

	/// <summary>
	/// Sets or clears the holder of an item; the default keeps no link.
	/// </summary>
	protected virtual void Attach(T item, bool attach)
	{
	}

	protected override void ClearItems()
	{
		foreach (var item in Items)
		{
			Attach(item, false);
		}
		base.ClearItems();
	}

	protected override void InsertItem(int index, T item)
	{
		base.InsertItem(index, item);
		Attach(item, true);
	}

	protected override void RemoveItem(int index)
	{
		Attach(Items[index], false);
		base.RemoveItem(index);
	}

	protected override void SetItem(int index, T item)
	{
		Attach(Items[index], false);
		base.SetItem(index, item);
		Attach(item, true);
	}
}
