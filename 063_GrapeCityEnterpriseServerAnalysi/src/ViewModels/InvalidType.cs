/*
 * Two kinds of invalid object: Lost (value 0) or Inconsistent (value 1).
 */
namespace GrapeCity.Enterprise.Server.AnalysisModel.ViewModels
{
  internal enum InvalidType
  {
    Lost,//0
    Inconsistent
  }
}
