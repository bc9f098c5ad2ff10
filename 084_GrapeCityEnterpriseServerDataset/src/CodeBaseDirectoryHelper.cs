using System;
using System.IO;
using System.Reflection;

namespace Grapecity.Enterprise.Server.Dataset
{
	/// <summary>
	/// In NETCore, Assembly.CodeBase return a string starts with 'file:///', the slashes should be removed.
	/// There are some difference between Windows & Linux.
	/// </summary>
	static class CodeBaseDirectoryHelper
	{
        /// <summary>
        /// Computed once per process and then cached.
        /// </summary>
        private static Lazy<string> _codeBaseDirectory = new(() => GetCodeBaseDirectoryImpl());

		private static string GetCodeBaseDirectoryImpl()
		{
			var codeBase = Assembly.GetExecutingAssembly().CodeBase;
			var uriBuilder = new UriBuilder(codeBase);
			// CodeBase is a file URI. Its path is escaped, so unescaping restores characters such
			// as spaces (%20) before the directory is taken.
			var path = Uri.UnescapeDataString(uriBuilder.Path);
			var directory = Path.GetDirectoryName(path);
			return directory;
		}

		public static string GetCodeBaseDirectory() => _codeBaseDirectory.Value;
    }
}
