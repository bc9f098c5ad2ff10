/*
 * Converts a RelationalDataSourceView to and from a DataSourceView element. The element holds text
 * children for name, schema version and description, a nested data source collection handled by
 * another surrogate, and an XSD schema that becomes the view's DataSet. Read dispatches on each
 * child's name, so it accepts children in any order and skips unknown ones. Write emits them in a
 * fixed order.
 */
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.RelationalProvider.Querying;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace GrapeCity.DataModel.RelationalProvider.Serialization
{
	internal class RelationalDataSourceViewSurrogate : Surrogate<DataSourceView>
	{
		internal RelationalDataSourceViewSurrogate(SerializationManager<DataSourceView> serializationManager)
			: base(serializationManager)
		{
		}

		protected override Type ObjectType { get { return typeof(RelationalDataSourceView); } }

		private const string NameProperty = "Name";
		private const string DescriptionProperty = "Description";
		private const string DataSourcesElement = "DataSources";
		private const string DataSourceViewElement = "DataSourceView";
		private const string SchemaProperty = "Schema";
		private const string SchemaVersionProperty = "SchemaVersion";

		protected override string ElementName { get { return DataSourceViewElement; } }

		protected override XmlNamespace XmlNamespace { get { return XmlNamespace.DataSourceViewNamespace; } }

		public override object Read(LancerXmlReader reader)
		{
			var e = new RelationalDataSourceView();
			if (reader.ReadStartElement(XmlNamespace, ElementName))
			{
				while (reader.MoveToNextDescendant())
				{
					var currentNodeName = reader.CurrentNodeName;
					switch (currentNodeName)
					{
						case NameProperty:
							e.Name = reader.ReadStringElement(XmlNamespace, NameProperty);
							break;

						case SchemaVersionProperty:
							e.SchemaVersion = reader.ReadStringElement(XmlNamespace, SchemaVersionProperty);
							break;

						case DescriptionProperty:
							e.Description = reader.ReadStringElement(XmlNamespace, DescriptionProperty);
							break;

						case DataSourcesElement:
						{
							// The collection surrogate is looked up by the DataSources element
							// name, and its result is cast item by item. Any item that is not a
							// DataSource throws InvalidCastException.
							foreach (var dataSource in (IEnumerable)SerializationManager.GetSurrogate(DataSourcesElement).Read(reader))
							{
                                    e.DataSources.Add((DataSource) dataSource);
							}
						}
						break;

						case SchemaProperty:
							if (reader.ReadStartElement(XmlNamespace, SchemaProperty))
							{
								// The schema is parsed from the underlying XmlReader. Read
								// advances that reader, and MoveToContent skips whitespace and
								// comments so that ReadXmlSchema starts at the schema element.
								var subReader = reader.GetCoreReader();
								if (subReader.Read())
								{
									subReader.MoveToContent();
									// An invariant locale keeps string comparison in the loaded
									// tables independent of the machine's culture.
									var ds = new DataSet { Locale = CultureInfo.InvariantCulture };
									ds.ReadXmlSchema(subReader);

									e.DataSet = ds;
								}
								reader.ReadEndElement();
							}
							break;

						default:
							reader.Skip();
							break;
					}
				}
				reader.ReadEndElement();
			}
			return e;
		}

		public override void Write(object obj, LancerXmlWriter writer)
		{
			var e = (RelationalDataSourceView)obj;
			writer.WriteStartElement(XmlNamespace, ElementName);
			writer.WriteElement(XmlNamespace, NameProperty, e.Name);
			// SchemaVersion is left out when it is null or empty, and Read then never assigns it.
			if (!string.IsNullOrEmpty(e.SchemaVersion))
			{
				writer.WriteElement(XmlNamespace, SchemaVersionProperty, e.SchemaVersion);
			}
			writer.WriteElementIfNotDefault(XmlNamespace, DescriptionProperty, e.Description);
			SerializationManager.GetSurrogate(DataSourcesElement).Write(e.DataSources, writer);
			writer.WriteStartElement(XmlNamespace, SchemaProperty);
			// The schema is written straight to the underlying XmlWriter, inside the Schema
			// element opened just above.
			e.DataSet.WriteXmlSchema(writer.XmlWriter);
			writer.WriteEndElement();
			writer.WriteEndElement();
		}
	}
}
