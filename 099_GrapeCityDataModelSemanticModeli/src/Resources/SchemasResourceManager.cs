/*
 * Supplies the XSD text for data sources, data source views and semantic models from this
 * assembly's embedded resources. Each text is read once through a Lazy<string> and then reused.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace GrapeCity.DataModel.SemanticModeling.Resources
{
	internal static class SchemasResourceManager
	{
		public static string DataSource
		{
			get { return _dataSource.Value; }
		}

		public static string DataSourceView
		{
			get { return _dataSourceView.Value; }
		}

		public static string SemanticModeling
		{
			get { return _semanticModeling.Value; }
		}

		private static string GetEmbeddedFile(string fileName)
		{
			var assembly = Assembly.GetExecutingAssembly();
			// Matching is by suffix, and the first hit wins. "DataSourceView.xsd" does not end in
			// "DataSource.xsd", so the two lookups stay apart.
			var resourceName = assembly.GetManifestResourceNames().FirstOrDefault(r => r.EndsWith(fileName));
			// No match gives null, and the Lazy keeps that null for every later call.
			if (resourceName == null) return null;
			using (Stream stream = assembly.GetManifestResourceStream(resourceName))
			using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
			{
				return reader.ReadToEnd();
			}
		}

		private static Lazy<string> _dataSource = new Lazy<string>(() =>
		{
			return GetEmbeddedFile("DataSource.xsd");
		});

		private static Lazy<string> _dataSourceView = new Lazy<string>(() =>
		{
			return GetEmbeddedFile("DataSourceView.xsd");
		});

		private static Lazy<string> _semanticModeling = new Lazy<string>(() =>
		{
			return GetEmbeddedFile("SemanticModeling.xsd");
		});
	}
}
