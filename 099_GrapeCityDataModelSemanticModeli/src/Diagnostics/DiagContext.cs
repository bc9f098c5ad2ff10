using System.Diagnostics;

namespace GrapeCity.DataModel.SemanticModeling.Diagnostics
{
	/// <summary>
	/// The trace sources of the semantic layer, one per area.
	/// </summary>
	public static class DiagContext
	{
		public static readonly DiagSource SemanticModeling = new DiagSource("GrapeCity.DataModel.SemanticModeling");
		public static readonly DiagSource DataSourceView = new DiagSource("GrapeCity.DataModel.DataSourceView");
		public static readonly DiagSource Engine = new DiagSource("GrapeCity.DataModel.Engine");
	}

	/// <summary>
	/// A named trace source with format-style helpers per event level.
	/// </summary>
	public sealed class DiagSource
	{
		private readonly TraceSource _source;

		public DiagSource(string name)
		{
			_source = new TraceSource(name, SourceLevels.Warning);
		}

		public void TraceError(string message) { Trace(TraceEventType.Error, message, null); }

		public void TraceWarning(string message) { Trace(TraceEventType.Warning, message, null); }

		public void TraceInformation(string message) { Trace(TraceEventType.Information, message, null); }

		public void TraceVerbose(string message) { Trace(TraceEventType.Verbose, message, null); }

		public void TraceError(string format, params object[] args) { Trace(TraceEventType.Error, format, args); }

		public void TraceWarning(string format, params object[] args) { Trace(TraceEventType.Warning, format, args); }

		public void TraceInformation(string format, params object[] args) { Trace(TraceEventType.Information, format, args); }

		public void TraceVerbose(string format, params object[] args) { Trace(TraceEventType.Verbose, format, args); }

		private void Trace(TraceEventType eventType, string format, object[] args)
		{
			if (_source.Switch.ShouldTrace(eventType))
				_source.TraceEvent(eventType, 0, args == null || args.Length == 0 ? format : string.Format(format, args));
		}
	}
}
