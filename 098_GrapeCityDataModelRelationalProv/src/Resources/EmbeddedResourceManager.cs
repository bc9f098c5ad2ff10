/*
 * Exposes the text of an embedded resource, which is read once when Plural is first accessed and
 * then cached.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace GrapeCity.DataModel.RelationalProvider.Resources
{
	internal static class EmbeddedResourceManager
	{
		public static string Plural
		{
			get { return _plural.Value; }
		}

		private static string GetEmbeddedFile(string fileName)
		{
			var me = Assembly.GetExecutingAssembly();
			// Takes the first manifest resource name that ends with the file name, so the
			// namespace prefix need not be known. With no match the method returns null, and
			// Plural then caches that null.
			var resName = me.GetManifestResourceNames().FirstOrDefault(r => r.EndsWith(fileName));

			if (resName == null)
			{
				return null;
			}

			using (var stm = me.GetManifestResourceStream(resName))
			using (var stmr = new StreamReader(stm, Encoding.UTF8))
			{
				return stmr.ReadToEnd();
			}
		}

		static Lazy<string> _plural = new Lazy<string>(() => GetEmbeddedFile("Plural.txt"));
	}
}
