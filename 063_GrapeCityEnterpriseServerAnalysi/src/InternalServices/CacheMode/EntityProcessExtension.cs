/*
 * Treats an entity process as still updatable while its status is unset or Running.
 */
namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode
{
	public static class EntityProcessExtension
	{
		public static bool EnsureEntityProcess(this IEntityProcess process)
		{
			return process.EntityStatus == null
				|| process.EntityStatus == EntityStatus.Running;
		}
	}
}
