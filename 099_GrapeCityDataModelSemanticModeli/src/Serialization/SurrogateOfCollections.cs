/*
 * Provides XML serialization surrogates for parts of the semantic model. The two collection
 * surrogates supply only the collection type, element name and namespace, and leave the work to
 * the CollectionSurrogate base. The attribute reference surrogate reads and writes an AttributeRef
 * element itself. That element holds either an AttributeID guid or an AttributeName string.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
	internal class ArgumentCollectionSurrogate : CollectionSurrogate<SemanticModel, Expression>
	{
		const string ArgumentsElement = "Arguments";
		
		public ArgumentCollectionSurrogate(SerializationManager<SemanticModel> serializationManager): base(serializationManager)
		{
		}

		protected internal override Type ObjectType
		{
			get { return typeof(ArgumentCollection); }
		}

		protected internal override string ElementName
		{
			get { return ArgumentsElement; }
		}

		protected override XmlNamespace XmlNamespace
		{
			get { return XmlNamespace.SemanticModelNamespace; }
		}
	}
	
	internal class AttributeReferenceCollectionSurrogate : CollectionSurrogate<SemanticModel, AttributeReference>
	{
		readonly string _collectionElementName;

		/// <summary>
		/// The element name is passed in, so one surrogate type can write attribute reference
		/// collections under different XML element names.
		/// </summary>
		public AttributeReferenceCollectionSurrogate(SerializationManager<SemanticModel> serializationManager, string collectionElementName): base(serializationManager)
		{
			this._collectionElementName = collectionElementName;
		}

		protected internal override Type ObjectType
		{
			get { return typeof(AttributeReferenceCollection); }
		}

		protected internal override string ElementName
		{
			get { return _collectionElementName; }
		}

		protected override XmlNamespace XmlNamespace
		{
			get { return XmlNamespace.SemanticModelNamespace; }
		}
	}

	internal class AttributeReferenceNodeSurrogate : Surrogate<SemanticModel>
	{
		private const string AttributeReferenceElement = "AttributeRef";
		private const string AttributeIdProperty = "AttributeID";
		private const string AttributeNameProperty = "AttributeName";

		public AttributeReferenceNodeSurrogate(SerializationManager<SemanticModel> serializationManager)
			: base(serializationManager)
		{
		}

		protected internal override Type ObjectType
		{
			get { return typeof(AttributeReferenceNode); }
		}

		protected internal override string ElementName
		{
			get { return AttributeReferenceElement; }
		}

		protected override XmlNamespace XmlNamespace
		{
			get { return XmlNamespace.SemanticModelNamespace; }
		}

		public override object Read(LancerXmlReader reader)
		{
			// Returns null when the reader is not at an AttributeRef start element in the semantic
			// model namespace. Otherwise it reads child elements until none remain, then reads the
			// end element.
			if (reader.ReadStartElement(this.XmlNamespace, ElementName))
			{
				AttributeReferenceNode node = new AttributeReferenceNode();

				while (reader.MoveToNextDescendant())
				{
					switch (reader.CurrentNodeName)
					{
						case AttributeIdProperty:
							node.AttributeId = reader.ReadGuidStartsWithGElement(XmlNamespace, AttributeIdProperty);
							break;
						case AttributeNameProperty:
							node.CalculatedAttributeName = reader.ReadStringElement(XmlNamespace, AttributeNameProperty);
							break;
						default:
							// An unknown child element is traced and skipped rather than failing
							// the read, so loading continues past extra elements.
							DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);
							reader.Skip();
							break;
					}
				}

				reader.ReadEndElement();

				return node;
			}

			return null;
		}

		public override void Write(object obj, LancerXmlWriter writer)
		{
			AttributeReferenceNode node = (AttributeReferenceNode)obj;
			writer.WriteStartElement(XmlNamespace, ElementName);

			// A non-empty AttributeId takes precedence over a calculated attribute. If neither is
			// set, the node cannot be written and InvalidOperationException is thrown.
			if(node.AttributeId != Guid.Empty)
			{
				try
				{
					// The attribute name is written as an XML comment only for readability. If
					// reading it throws NullReferenceException, the comment is left out and only
					// the guid element is written.
					writer.WriteComment(node.Attribute.Name);
				}
				catch(NullReferenceException)
				{
					// The attribute name comment is optional
				}

				writer.WriteGuidStartsWithGElement(XmlNamespace, AttributeIdProperty, node.AttributeId);
			}
			else if (node.CalculatedAttribute != null)
			{
				writer.WriteElement(XmlNamespace, AttributeNameProperty, node.CalculatedAttributeName);
			}
			else
				throw new InvalidOperationException();

			writer.WriteEndElement();
		}
	}
}
