/*
 * Holds one column's name, its data type as text, and whether it accepts null.
 */
namespace Grapecity.Enterprise.Server.Dataset
{
	public class ColDefination
	{
		public string Name { get; set; }

		public string DataType { get; set; }

		public bool AllowDBNull { get; set; }
	}
}
