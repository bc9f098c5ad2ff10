/*
 * Two severity levels for an error: Error is 0, Warning is 1.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Definition
{
    public enum ErrorLevel
    {
        Error = 0,
        Warning = 1
    }
}
