/*
 * Names a resource document referenced from another document.
 */
namespace Grapecity.Enterprise.Server.Storage
{
	/// <summary>
	/// 文書から参照中のリソースの文書種別と文書名の参照情報
	/// </summary>
	public struct ResourceRef
	{
		/// <summary>
		/// Equals default(ResourceRef), with both strings null.
		/// </summary>
		public static readonly ResourceRef Empty = new ResourceRef();

		public string DocumentType { get; }
		public string ResourceName { get; }

		public ResourceRef(string documentType, string resourceName)
		{
			this.DocumentType = documentType;
			this.ResourceName = resourceName;
		}
	}
}
