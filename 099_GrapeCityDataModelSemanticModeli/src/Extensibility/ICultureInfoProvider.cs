/*
 * Exposes a CultureInfo through a single read-only property.
 */
using System.Globalization;

namespace GrapeCity.DataModel.SemanticModeling.Extensibility;
public interface ICultureInfoProvider
{
	CultureInfo Culture { get; }
}
