/*
 * Holds one procedure parameter's name, type, mode and position.
 */
namespace Grapecity.Enterprise.Server.Dataset
{
	public class ProcedureParameterInfo
	{
		public string ParameterName { get; set; }

		public string ParameterType { get; set; }

		public string ParameterMode { get; set; }

		public int ParameterPosition { get; set; }
	}
}
