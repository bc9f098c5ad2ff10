/*
 * Holds one process-wide function for mapping connection strings; each registration replaces the
 * last, and only this assembly can read it.
 */
using System;

namespace GrapeCity.DataModel.SemanticModeling.ResolverInjection;

public static class RuntimeConnectionStringResolver
{
	public static void RegisterRuntimeConnectionStringResolver(Func<string, string> resolver)
	{
		Resolver = resolver;
	}

	internal static Func<string,string> Resolver { get; private set; }
}
