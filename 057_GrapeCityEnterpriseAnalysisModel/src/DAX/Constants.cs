/*
 * Upper-case keyword strings held as constants visible only inside this assembly, so each spelling
 * is written in one place.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DAX {
  internal static class Constants {
    public const string WINDOWFRAME = "WINDOWFRAME";
    public const string DESC = "DESC";
    public const string PRECEDING = "PRECEDING";
    public const string UNBOUNDED = "UNBOUNDED";
    public const string FOLLOWING = "FOLLOWING";
    public const string NULL = "NULL";
  }
}
