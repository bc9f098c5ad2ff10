/*
 * Turns an AclEntryInfo into a GraphQL object with the subject role, readable operation names and
 * the raw operation flags. GetOpsList builds the names by testing the flags in a fixed order and
 * then appending custom permission names.
 */
using GraphQL.Types;
using System.Collections.Generic;
using System.Linq;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
	public class AclEntryType : ObjectGraphType<AclEntryInfo>
	{
		public AclEntryType()
		{
			Field<RoleType>("sub", "Permissions subject (user, role or group).", resolve: x => x.Source.Role);
			Field<ListGraphType<StringGraphType>>("ops", "Granted operations", resolve: x => GetOpsList(x.Source.Acl.Operations, x.Source.customPermsn));
			// Exposes the unconverted flag value as an integer so clients can test bits
			// themselves.
			Field<int>("opflags", x => (int)x.Acl.Operations);
		}

		/// <summary>
		/// The order matters: FullControl is tested first so that its bits are cleared before the
		/// narrower operations are tested.
		/// </summary>
		private static GrapeCity.Enterprise.Storage.Facade.Operations[] _allOptions =
		{
			GrapeCity.Enterprise.Storage.Facade.Operations.FullControl,
			GrapeCity.Enterprise.Storage.Facade.Operations.Create,
			GrapeCity.Enterprise.Storage.Facade.Operations.Read,
			GrapeCity.Enterprise.Storage.Facade.Operations.Update,
			GrapeCity.Enterprise.Storage.Facade.Operations.Execute,
			GrapeCity.Enterprise.Storage.Facade.Operations.Delete,
			GrapeCity.Enterprise.Storage.Facade.Operations.ChangePermission,
		};
		private List<string> GetOpsList(Operations ops, IList<DocumentCustomPermission> lstCustomPermsn)
		{
			List<string> ret = new List<string>();
			var opsTemp = ops;
			var hasSavedOps = false;
			foreach (var option in _allOptions)
				if ((ops & option) == option)
				{
					ret.Add(option.ToString());
					ops &= ~option;
					hasSavedOps = true;
				}
			// An entry with no matching flag still yields one name, the text of Operations._, so
			// the list is never empty.
			if (!hasSavedOps)
				ret.Add(Operations._.ToString());
			// Uses the unmodified copy: custom permission names are added for every value except
			// exactly FullControl.
			if (opsTemp != Operations.FullControl)
				ret.AddRange(lstCustomPermsn.Select(m => m.Permission).AsEnumerable());
			return ret;

		}
	}
}
