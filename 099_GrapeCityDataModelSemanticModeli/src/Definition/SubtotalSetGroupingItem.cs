/*
 * A grouping entry of a subtotal set that reaches its query through the owning set. It can refer
 * to its grouping by name alone, and that name is resolved lazily on first read.
 */
using GrapeCity.DataModel.SemanticModeling.Diagnostics;

namespace GrapeCity.DataModel.SemanticModeling.Definition;

public class SubtotalSetGroupingItem : SemanticQueryItem
{
	private SubtotalSet? _subtotalSet;
	private Grouping? _grouping;
	private string? _groupingName;
	private bool _resolveGrouping;
	public SubtotalSet? SubtotalSet
	{
		get
		{
			return _subtotalSet;
		}
		internal set
		{
			_subtotalSet = value;
		}
	}
	public override SemanticQuery? SemanticQuery
	{
		get
		{
			if (_subtotalSet == null)
			{
				return null;
			}
			return _subtotalSet.SemanticQuery;
		}
		internal set
		{
			throw new NotSupportedException();
		}
	}
	public Grouping? Grouping
	{
		get
		{
			ResolveGrouping();
			return _grouping;
		}
		set
		{
			_grouping = value;
			if (_grouping != null)
			{
				_groupingName = _grouping.Name;
			}
		}
	}
	public string? GroupingName
	{
		get
		{
			return _groupingName;
		}
		set
		{
			// Marks the name for lookup. The Grouping getter then asks the query's FindGrouping;
			// if nothing is found, it traces a warning and keeps the flag, so the next read tries
			// again.
			_groupingName = value;
			_resolveGrouping = true;
		}
	}
	private void ResolveGrouping()
	{
		if (_resolveGrouping)
		{
			var semanticQuery = this.SemanticQuery;
			if (semanticQuery != null)
			{
				_grouping = semanticQuery.FindGrouping(_groupingName);
			}
			if (_grouping == null)
			{
				DiagContext.SemanticModeling.TraceWarning("Unable to resolve item: {0}.", _groupingName);
				return;
			}
			_resolveGrouping = false;
		}
	}
}
