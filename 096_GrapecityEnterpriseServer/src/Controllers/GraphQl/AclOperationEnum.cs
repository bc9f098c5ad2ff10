using GraphQL.Types;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
	using GrapeCity.Enterprise.Storage.Facade;
	/// <summary>
	/// Maps Operations values to GraphQL enum names. "None" stands for Operations._, which is also
	/// the name listed when no operation is granted.
	/// </summary>
	public class AclOperationEnum : EnumerationGraphType
	{
		public AclOperationEnum()
		{
			AddValue("None", "", Operations._);
			AddValue("Create", "", Operations.Create);
			AddValue("Read", "", Operations.Read);
			AddValue("Update", "", Operations.Update);
			AddValue("Delete", "", Operations.Delete);
			AddValue("ChangePermission", "", Operations.ChangePermission);
			AddValue("Execute", "", Operations.Execute);
			AddValue("FullControl", "", Operations.FullControl);
			AddValue("All", "", Operations.All);
		}
	}
}
