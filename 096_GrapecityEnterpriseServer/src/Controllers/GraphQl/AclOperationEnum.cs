/*
 * Publishes the storage Operations flags as a GraphQL enum, mapping each name to one flag value;
 * "None" maps to Operations._ and all descriptions are empty.
 */
using GraphQL.Types;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
	using GrapeCity.Enterprise.Storage.Facade;
	public class AclOperationEnum : EnumerationGraphType
	{
		public AclOperationEnum()
		{
			Add("None", Operations._, "");
			Add("Create", Operations.Create, "");
			Add("Read", Operations.Read, "");
			Add("Update", Operations.Update, "");
			Add("Delete", Operations.Delete, "");
			Add("ChangePermission", Operations.ChangePermission, "");
			Add("Execute", Operations.Execute, "");
			Add("FullControl", Operations.FullControl, "");
			Add("All", Operations.All, "");
		}
	}
}
