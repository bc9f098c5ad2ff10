/*
 * Turns the three embedded XSD texts into XmlSchema objects on first access and caches each in a
 * static field, so later reads return the same parsed instance.
 */
using GrapeCity.DataModel.SemanticModeling;

namespace GrapeCity.DataModel.SemanticModeling.Resources
{
	// directly get schema from resource .xsd file and read it into the object
	internal class Schema
	{
		static System.Xml.Schema.XmlSchema DataSourceSchema = null;
		static System.Xml.Schema.XmlSchema DataSourceViewSchema = null;
		static System.Xml.Schema.XmlSchema SemanticModelingSchema = null;

		internal static System.Xml.Schema.XmlSchema DataSource
		{
			get
			{
				if (DataSourceSchema == null)
				{
					// The text comes from SchemasResourceManager, which yields null when no
					// resource matches.
					DataSourceSchema = ReadSchema(SchemasResourceManager.DataSource);
				}

				return DataSourceSchema;
			}
		}

		internal static System.Xml.Schema.XmlSchema DataSourceView
		{
			get
			{
				if (DataSourceViewSchema == null)
				{
					DataSourceViewSchema = ReadSchema(SchemasResourceManager.DataSourceView);
				}

				return DataSourceViewSchema;
			}
		}

		internal static System.Xml.Schema.XmlSchema SemanticModeling
		{
			get
			{
				if (SemanticModelingSchema == null)
				{
					SemanticModelingSchema = ReadSchema(SchemasResourceManager.SemanticModeling);
				}

				return SemanticModelingSchema;
			}
		}

		private static System.Xml.Schema.XmlSchema ReadSchema(string schemaString)
		{
			using (System.IO.StringReader reader = new System.IO.StringReader(schemaString))
			{
				// With a null validation handler, XmlSchema.Read throws on schema errors instead
				// of reporting them, and a null string already fails in the StringReader
				// constructor.
				return System.Xml.Schema.XmlSchema.Read(reader, null);
			}
		}
	}
}
