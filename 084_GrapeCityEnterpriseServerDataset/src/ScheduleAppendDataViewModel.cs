/*
 * Model holding a single Directory string.
 */
namespace Grapecity.Enterprise.Server.Dataset
{
	public class ScheduleAppendDataViewModel
	{
		public string Directory { get; set; }
	}
}
