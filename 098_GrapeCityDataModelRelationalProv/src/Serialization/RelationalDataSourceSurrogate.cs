/*
 * Converts a RelationalDataSource to and from a DataSource element in the data source namespace,
 * with one child element per property. Read walks the children in any order and dispatches on the
 * element name. Write always emits Name and ConnectionString, and emits the other properties only
 * when they differ from their default.
 */
using GrapeCity.DataModel.RelationalProvider.Data;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Serialization;
using System;

namespace GrapeCity.DataModel.RelationalProvider.Serialization
{
	internal sealed class RelationalDataSourceSurrogate : Surrogate<DataSourceView>
	{
		internal RelationalDataSourceSurrogate(SerializationManager<DataSourceView> serializationManager)
			: base(serializationManager)
		{
		}

		protected override XmlNamespace XmlNamespace { get { return XmlNamespace.DataSourceNamespace; } }

		protected override Type ObjectType { get { return typeof(RelationalDataSource); } }

		private const string DataSourceElement = "DataSource";

		protected override string ElementName { get { return DataSourceElement; } }

		private const string NameProperty = "Name";
		private const string ConnectionStringProperty = "ConnectionString";
		private const string ProviderProperty = "Provider";
		private const string DescriptionProperty = "Description";
		private const string IsolationProperty = "Isolation";
		/// <summary>
		/// The element is named TimeOut while the property is QueryTimeout. Renaming this string
		/// would stop existing files from supplying the timeout.
		/// </summary>
		private const string QueryTimeoutProperty = "TimeOut";
		private const string MaximumConnectionsProperty = "MaximumConnections";

		public override object Read(LancerXmlReader reader)
		{
			var e = new RelationalDataSource();
			// When the start element is not read, the loop and the end-element read are skipped,
			// and a newly constructed data source is returned as it is.
			if (reader.ReadStartElement(XmlNamespace, ElementName))
			{
				while (reader.MoveToNextDescendant())
				{
					// A child that appears twice is assigned twice, so the last one wins. Children
					// not listed here are skipped rather than failing the read.
					switch (reader.CurrentNodeName)
					{
						case NameProperty:
							e.Name = reader.ReadStringElement(XmlNamespace, NameProperty);
							break;

						case ConnectionStringProperty:
							e.ConnectionString = reader.ReadStringElement(XmlNamespace, ConnectionStringProperty);
							break;

						case ProviderProperty:
							e.Provider = reader.ReadStringElement(XmlNamespace, ProviderProperty);
							break;

						case DescriptionProperty:
							e.Description = reader.ReadStringElement(XmlNamespace, DescriptionProperty);
							break;

						case IsolationProperty:
							e.Isolation = reader.ReadEnumElement<Isolation>(XmlNamespace, IsolationProperty);
							break;

						case QueryTimeoutProperty:
							// When the reader returns null for the value, 0 is stored.
							e.QueryTimeout = reader.ReadInt32Element(XmlNamespace, QueryTimeoutProperty) ?? default;
							break;

						case MaximumConnectionsProperty:
							e.MaximumConnections = reader.ReadInt32Element(XmlNamespace, MaximumConnectionsProperty) ?? default;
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
			var e = (RelationalDataSource)obj;
			writer.WriteStartElement(XmlNamespace, ElementName);
			writer.WriteElement(XmlNamespace, NameProperty, e.Name);
			// The unresolved connection string is what gets saved, while Read puts the saved text
			// into ConnectionString.
			writer.WriteElement(XmlNamespace, ConnectionStringProperty, e.UnresolvedConnectionString);
			// On reading back, an omitted optional element leaves its property at whatever value
			// new RelationalDataSource() gives it.
			writer.WriteElementIfNotDefault(XmlNamespace, ProviderProperty, e.Provider);
			writer.WriteElementIfNotDefault(XmlNamespace, DescriptionProperty, e.Description);
			writer.WriteElementIfNotDefault(XmlNamespace, IsolationProperty, e.Isolation);
			writer.WriteElementIfNotDefault(XmlNamespace, QueryTimeoutProperty, e.QueryTimeout);
			writer.WriteElementIfNotDefault(XmlNamespace, MaximumConnectionsProperty, e.MaximumConnections);
			writer.WriteEndElement();
		}
	}
}
