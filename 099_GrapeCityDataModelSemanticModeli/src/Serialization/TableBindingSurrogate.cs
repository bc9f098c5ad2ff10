/*
 * Writes a TableBinding as an element with no content, named after BindingType.Table, with its
 * name in a "Name" attribute. Read turns that element back into a new TableBinding.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
	/// <summary>
	/// Table definition Surrogate for serialize .
	/// </summary>
	internal class TableBindingSurrogate : Surrogate<SemanticModel>
	{
		private const string NameProperty = "Name";
		public TableBindingSurrogate(SerializationManager<SemanticModel> serializationManager)
			: base(serializationManager)
		{
		}

		protected internal override Type ObjectType
		{
			get
			{
				return typeof(TableBinding);
			}
		}

		protected internal override string ElementName
		{
			get
			{
				// The element name is the text of the enum member, so renaming that member changes
				// the XML.
				return BindingType.Table.ToString();
			}
		}

		protected override XmlNamespace XmlNamespace
		{
			get
			{
				return Serialization.XmlNamespace.SemanticModelNamespace;
			}
		}

		public override object Read(LancerXmlReader reader)
		{
			if (reader.CurrentNodeName == ElementName && reader.CheckCurrentNodeNamespace(this.XmlNamespace))
			{
				var table = new TableBinding();
				// The value is taken from whichever attribute comes next, without checking its
				// name. Write emits "Name" as the only attribute, so that is the one read here.
				reader.MoveToNextAttribute();
				table.Name = reader.ReadStringValue(this.XmlNamespace);
				reader.Skip();

				return table;
			}
			return null;
		}

		public override void Write(object obj, LancerXmlWriter writer)
		{
			var table = (TableBinding)obj;

			writer.WriteStartElement(XmlNamespace, ElementName);
			writer.WriteAttribute(XmlNamespace, NameProperty, table.Name);
			writer.WriteEndElement();
		}
	}
}
