/*
 * Two-valued status marking cached data as valid or invalid.
 */
namespace GrapeCity.Enterprise.Server.AnalysisModel.Enum
{
  internal enum CacheDataStatus
  {
    VALID,
    INVALID,
  }
}
