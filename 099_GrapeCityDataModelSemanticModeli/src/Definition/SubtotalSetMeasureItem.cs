/*
 * A measure entry of a subtotal set whose query comes from the owning set. A measure given only by
 * name is looked up lazily the first time Measure is read.
 */
using GrapeCity.DataModel.SemanticModeling.Diagnostics;
namespace GrapeCity.DataModel.SemanticModeling.Definition;
public class SubtotalSetMeasureItem : SemanticQueryItem
{
	private SubtotalSet? _subtotalSet;
	private Expression? _measure;
	private string? _measureName;
	private bool _resolveMeasure;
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
	public Expression? Measure
	{
		get
		{
			ResolveMeasure();
			return _measure;
		}
		set
		{
			_measure = value;
			if (_measure != null)
			{
				_measureName = _measure.Name;
			}
		}
	}
	internal string? MeasureName
	{
		get
		{
			return _measureName;
		}
		set
		{
			_measureName = value;
			_resolveMeasure = true;
		}
	}
	/// <summary>
	/// Looks the name up through FindMeasure only while a lookup is pending. On failure it traces a
	/// warning and stays pending. With no query, a previously assigned measure is kept and the flag
	/// is cleared.
	/// </summary>
	private void ResolveMeasure()
	{
		if (_resolveMeasure)
		{
			if (this.SemanticQuery != null)
			{
				_measure = this.SemanticQuery.FindMeasure(_measureName);
			}
			if (_measure == null)
			{
				DiagContext.SemanticModeling.TraceWarning("Unable to resolve item: {0}.", _measureName);
				return;
			}
			_resolveMeasure = false;
		}
	}
}
