using System;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;
using GrapeCity.DataModel.SemanticModeling.Serialization;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
	/// <summary>
	/// Represents a SortdField object serialization.
	/// </summary>
	internal class SortFieldSurrogate : Surrogate<SemanticModel>
	{
		private const string SortFieldElement = "SortField";
		private const string FieldOrderProperty = "FieldOrder";
		private const string FieldNameProperty = "FieldName";
		private const string SortDirectionProperty = "SortDirection";

		/// <summary>
		/// Initializes a new instance of the <see cref="SortFieldSurrogate"/> class.
		/// </summary>
		/// <param name="serializationManager"></param>
		public SortFieldSurrogate(SerializationManager<SemanticModel> serializationManager)
			: base(serializationManager)
		{
		}

		protected internal override Type ObjectType
		{
			get
			{
				return typeof(SortField);
			}
		}

		protected internal override string ElementName
		{
			get
			{
				return SortFieldElement;
			}
		}

		protected override XmlNamespace XmlNamespace
		{
			get
			{
				return Serialization.XmlNamespace.SemanticModelNamespace;
			}
		}

		/// <summary>
		/// Read the xml file into the sortfield object.
		/// </summary>
		/// <returns>sortfield object</returns>
		public override object Read(LancerXmlReader reader)
		{
			// Returns null without consuming anything when the current element is not a SortField
			// in the model namespace, so the caller can try another surrogate.
			if (reader.ReadStartElement(XmlNamespace, ElementName))
			{
				var sortField = new SortField();
				// Children may come in any order; each known child is read by name, so the written
				// order is not required on read.
				while (reader.MoveToNextDescendant())
				{
					switch (reader.CurrentNodeName)
					{
						case FieldOrderProperty:
							// A FieldOrder element that reads as null falls back to 0 rather than
							// leaving the field unset.
							sortField.FieldOrder = reader.ReadInt32Element(XmlNamespace, FieldOrderProperty) ?? 0;
							break;

						case FieldNameProperty:
							sortField.FieldName = reader.ReadStringElement(XmlNamespace, FieldNameProperty);
							break;

						case SortDirectionProperty:
							sortField.SortDirection = reader.ReadEnumElement<SortDirection>(XmlNamespace, SortDirectionProperty);
							break;

						default:
							// Unknown children are logged and skipped rather than failing the
							// load, so a file with extra elements still loads.
							DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);
							reader.Skip();
							break;
					}
				}
				// Must run after the loop so the reader ends past the closing SortField tag for
				// the parent's next read.
				reader.ReadEndElement();
				return sortField;
			}
			return null;
		}

		/// <summary>
		/// Writes the structure of this element to an XML file.
		/// </summary>
		/// <param name="obj">sortfield object</param>
		/// <param name="writer">writer to write to an XML file</param>
		public override void Write(object obj, LancerXmlWriter writer)
		{
			var sortField = (SortField)obj;

			// Children are always written in the order FieldOrder, FieldName, SortDirection.
			writer.WriteStartElement(XmlNamespace, ElementName);
			writer.WriteElement(XmlNamespace, FieldOrderProperty, sortField.FieldOrder);
			writer.WriteElement(XmlNamespace, FieldNameProperty, sortField.FieldName);
			writer.WriteElement(XmlNamespace, SortDirectionProperty, sortField.SortDirection);
			writer.WriteEndElement();
		}
	}
}
