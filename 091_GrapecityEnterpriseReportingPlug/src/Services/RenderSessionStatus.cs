/*
 * Session states passed to both UpdateSession overloads, with fixed numeric values from NotStarted
 * to Failed.
 */
namespace Grapecity.Enterprise.Reporting.Plugin.Services
{
	public enum RenderSessionStatus
	{
		NotStarted = 0,
		Starting = 1,
		Running = 2,
		Complete = 3,
		Preview = 4,
		Cancelled = 5,
		Failed = 6,
	}
}
