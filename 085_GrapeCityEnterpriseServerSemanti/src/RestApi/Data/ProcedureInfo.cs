/*
 * Describes a procedure as a table-like entry, since it derives from TableInfo, together with its
 * parameters. Parameters returns the same list instance each time, so callers add parameters to it
 * directly.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Data
{
	[MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ProcedureDataSource.cs")]
	internal sealed class ProcedureInfo : TableInfo
	{
		public IList<ProcedureParameterInfo> Parameters => _parameters;

		readonly IList<ProcedureParameterInfo> _parameters = new List<ProcedureParameterInfo>();
	}
} 
