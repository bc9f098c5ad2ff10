/*
 * Carries an identifier, version number, name and type for a referenced resource.
 */
namespace Grapecity.Enterprise.Server.Dataset
{
	internal class Reference
	{
		public string RefId { get; set; }
		public int RefVersion { get; set; }
		public string ResourceName { get; set; }
		public string ResourceType { get; set; }
	}
}
