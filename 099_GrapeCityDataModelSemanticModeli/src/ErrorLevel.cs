/*
 * Severity levels; Error is zero, so it is the default.
 */
namespace GrapeCity.DataModel.SemanticModeling;

public enum ErrorLevel
{
	Error,
	Warning
}
