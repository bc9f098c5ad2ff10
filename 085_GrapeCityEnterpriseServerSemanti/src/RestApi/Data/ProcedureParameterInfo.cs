/*
 * A plain mutable record of one procedure parameter: its name, its CLR type, whether it has a
 * default, and whether it is supported.
 */
using System;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Data
{
	[MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ProcedureDataSource.cs")]
	public sealed class ProcedureParameterInfo
	{
		public string Name { get; set; }
		public Type DataType { get; set; }
		public bool HasDefault { get; set; }
		public bool IsSupported { get; set; }
	}
} 
