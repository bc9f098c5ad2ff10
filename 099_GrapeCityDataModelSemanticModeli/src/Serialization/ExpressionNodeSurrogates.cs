using System;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
	/// <summary>
	/// Literal: its data type, then one Value element, or a Values list for an array.
	/// </summary>
	internal class LiteralNodeSurrogate : Surrogate<SemanticModel>
	{
		private const string LiteralElement = "Literal";
		private const string DataTypeProperty = "DataType";
		private const string ValueProperty = "Value";
		private const string ValuesElement = "Values";

		public LiteralNodeSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

		protected internal override Type ObjectType => typeof(LiteralNode);
		protected internal override string ElementName => LiteralElement;
		protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;

		public override object Read(LancerXmlReader reader)
		{
			if (reader.ReadStartElement(XmlNamespace, ElementName))
			{
				var node = new LiteralNode();
				var dataType = DataType.String;
				while (reader.MoveToNextDescendant())
				{
					switch (reader.CurrentNodeName)
					{
						case DataTypeProperty:
							dataType = reader.ReadEnumElement<DataType>(XmlNamespace, DataTypeProperty);
							break;
						case ValueProperty:
							node.Value = ReadValue(reader, dataType);
							break;
						case ValuesElement:
							var values = new List<object>();
							if (reader.ReadStartElement(XmlNamespace, ValuesElement))
							{
								while (reader.MoveToNextDescendant())
								{
									values.Add(ReadValue(reader, dataType));
								}
								reader.ReadEndElement();
							}
							node.Value = ToArray(values, dataType);
							break;
						default:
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
			var node = (LiteralNode)obj;
			writer.WriteStartElement(XmlNamespace, ElementName);
			writer.WriteElement(XmlNamespace, DataTypeProperty, node.DataType);
			if (node.IsArray)
			{
				writer.WriteStartElement(XmlNamespace, ValuesElement);
				foreach (var value in (Array)node.Value)
				{
					writer.WriteElement(XmlNamespace, ValueProperty, value);
				}
				writer.WriteEndElement();
			}
			else if (node.Value != null)
			{
				writer.WriteElement(XmlNamespace, ValueProperty, node.Value);
			}
			writer.WriteEndElement();
		}

		private object ReadValue(LancerXmlReader reader, DataType dataType)
		{
			switch (dataType)
			{
				case DataType.Boolean: return reader.ReadBooleanElement(XmlNamespace, ValueProperty);
				case DataType.DateTime: return reader.ReadDateTimeElement(XmlNamespace, ValueProperty);
				case DataType.Decimal: return reader.ReadDecimalElement(XmlNamespace, ValueProperty);
				case DataType.Float: return reader.ReadDoubleElement(XmlNamespace, ValueProperty);
				case DataType.Integer: return reader.ReadInt64Element(XmlNamespace, ValueProperty);
				case DataType.Binary: return reader.ReadBinaryElement(XmlNamespace, ValueProperty);
				default: return reader.ReadStringElement(XmlNamespace, ValueProperty);
			}
		}

		private static Array ToArray(List<object> values, DataType dataType)
		{
			Type itemType;
			switch (dataType)
			{
				case DataType.Boolean: itemType = typeof(bool); break;
				case DataType.DateTime: itemType = typeof(DateTime); break;
				case DataType.Decimal: itemType = typeof(decimal); break;
				case DataType.Float: itemType = typeof(double); break;
				case DataType.Integer: itemType = typeof(long); break;
				default: itemType = typeof(string); break;
			}
			var array = Array.CreateInstance(itemType, values.Count);
			for (int i = 0; i < values.Count; i++)
			{
				array.SetValue(values[i], i);
			}
			return array;
		}
	}

	internal class NullNodeSurrogate : Surrogate<SemanticModel>
	{
		private const string NullElement = "Null";

		public NullNodeSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

		protected internal override Type ObjectType => typeof(NullNode);
		protected internal override string ElementName => NullElement;
		protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;

		public override object Read(LancerXmlReader reader)
		{
			if (reader.CurrentNodeName == ElementName && reader.CheckCurrentNodeNamespace(XmlNamespace))
			{
				reader.Skip();
				return new NullNode();
			}
			return null;
		}

		public override void Write(object obj, LancerXmlWriter writer)
		{
			writer.WriteStartElement(XmlNamespace, ElementName);
			writer.WriteEndElement();
		}
	}

	internal class ParameterReferenceNodeSurrogate : Surrogate<SemanticModel>
	{
		private const string ParameterReferenceElement = "ParameterRef";
		private const string ParameterNameProperty = "ParameterName";

		public ParameterReferenceNodeSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

		protected internal override Type ObjectType => typeof(ParameterReferenceNode);
		protected internal override string ElementName => ParameterReferenceElement;
		protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;

		public override object Read(LancerXmlReader reader)
		{
			if (reader.ReadStartElement(XmlNamespace, ElementName))
			{
				var node = new ParameterReferenceNode();
				while (reader.MoveToNextDescendant())
				{
					if (reader.CurrentNodeName == ParameterNameProperty)
						node.ParameterName = reader.ReadStringElement(XmlNamespace, ParameterNameProperty);
					else
					{
						DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);
						reader.Skip();
					}
				}
				reader.ReadEndElement();
				return node;
			}
			return null;
		}

		public override void Write(object obj, LancerXmlWriter writer)
		{
			var node = (ParameterReferenceNode)obj;
			writer.WriteStartElement(XmlNamespace, ElementName);
			writer.WriteElement(XmlNamespace, ParameterNameProperty, node.ParameterName);
			writer.WriteEndElement();
		}
	}

	internal class ParameterCollectionSurrogate : CollectionSurrogate<SemanticModel, Parameter>
	{
		private const string ParametersElement = "Parameters";

		public ParameterCollectionSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

		protected internal override Type ObjectType => typeof(ParameterCollection);
		protected internal override string ElementName => ParametersElement;
		protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;
	}

	internal class MeasureGroupCollectionSurrogate : CollectionSurrogate<SemanticModel, MeasureGroup>
	{
		private const string MeasureGroupsElement = "MeasureGroups";

		public MeasureGroupCollectionSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

		protected internal override Type ObjectType => typeof(MeasureGroupCollection);
		protected internal override string ElementName => MeasureGroupsElement;
		protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;
	}

	internal class MeasureCollectionSurrogate : CollectionSurrogate<SemanticModel, Expression>
	{
		private const string MeasuresElement = "Measures";

		public MeasureCollectionSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

		protected internal override Type ObjectType => typeof(MeasureCollection);
		protected internal override string ElementName => MeasuresElement;
		protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;
	}

	/// <summary>
	/// MeasureGroup: its base entity in the form the hierarchy writes it, then its measures.
	/// </summary>
	internal class MeasureGroupSurrogate : Surrogate<SemanticModel>
	{
		private const string MeasureGroupElement = "MeasureGroup";
		private const string BaseEntityProperty = "BaseEntity";
		private const string EntityIdProperty = "EntityID";
		private const string MeasuresElement = "Measures";
		private const string SubtotalSetsElement = "SubtotalSets";

		public MeasureGroupSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

		protected internal override Type ObjectType => typeof(MeasureGroup);
		protected internal override string ElementName => MeasureGroupElement;
		protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;

		public override object Read(LancerXmlReader reader)
		{
			if (reader.ReadStartElement(XmlNamespace, ElementName))
			{
				var measureGroup = new MeasureGroup();
				while (reader.MoveToNextDescendant())
				{
					switch (reader.CurrentNodeName)
					{
						case BaseEntityProperty:
							reader.ReadStartElement(XmlNamespace, BaseEntityProperty);
							reader.MoveToNextDescendant();
							measureGroup.BaseEntityId = reader.ReadGuidStartsWithGElement(XmlNamespace, EntityIdProperty);
							reader.MoveToNextDescendant();
							reader.ReadEndElement();
							break;
						case MeasuresElement:
							var surrogate = SerializationManager.GetSurrogate(MeasuresElement);
							measureGroup.Measures.AddRange((IEnumerable<Expression>)surrogate.Read(reader));
							break;
						case SubtotalSetsElement:
							measureGroup.SubtotalSets.AddRange((IEnumerable<SubtotalSet>)SerializationManager.GetSurrogate(SubtotalSetsElement).Read(reader));
							break;
						default:
							DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);
							reader.Skip();
							break;
					}
				}
				reader.ReadEndElement();
				return measureGroup;
			}
			return null;
		}

		public override void Write(object obj, LancerXmlWriter writer)
		{
			var measureGroup = (MeasureGroup)obj;
			writer.WriteStartElement(XmlNamespace, ElementName);
			if (measureGroup.BaseEntityId != Guid.Empty)
			{
				writer.WriteStartElement(XmlNamespace, BaseEntityProperty);
				writer.WriteGuidStartsWithGElement(XmlNamespace, EntityIdProperty, measureGroup.BaseEntityId);
				writer.WriteEndElement();
			}
			SerializationManager.GetSurrogate(measureGroup.Measures.GetType()).Write(measureGroup.Measures, writer);
			SerializationManager.GetSurrogate(measureGroup.SubtotalSets.GetType()).Write(measureGroup.SubtotalSets, writer);
			writer.WriteEndElement();
		}
	}

	/// <summary>
	/// A perspective entry: the ID of the item it shows.
	/// </summary>
	internal class ModelItemSurrogate : Surrogate<SemanticModel>
	{
		private const string ModelItemIdProperty = "ModelItemID";

		public ModelItemSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

		protected internal override Type ObjectType => typeof(ModelItem);
		protected internal override string ElementName => ModelItemIdProperty;
		protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;

		public override object Read(LancerXmlReader reader)
		{
			if (reader.CurrentNodeName == ElementName && reader.CheckCurrentNodeNamespace(XmlNamespace))
			{
				return new ModelItem { ItemId = reader.ReadGuidStartsWithGElement(XmlNamespace, ModelItemIdProperty) };
			}
			return null;
		}

		public override void Write(object obj, LancerXmlWriter writer)
		{
			writer.WriteGuidStartsWithGElement(XmlNamespace, ModelItemIdProperty, ((ModelItem)obj).ItemId);
		}
	}

	/// <summary>
	/// LookupReference: the reference to the attribute whose values are offered.
	/// </summary>
	internal class LookupReferenceSurrogate : Surrogate<SemanticModel>
	{
		private const string LookupReferenceElement = "LookupReference";
		private const string AttributeReferenceElement = "AttributeReference";

		public LookupReferenceSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

		protected internal override Type ObjectType => typeof(LookupReference);
		protected internal override string ElementName => LookupReferenceElement;
		protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;

		public override object Read(LancerXmlReader reader)
		{
			if (reader.ReadStartElement(XmlNamespace, ElementName))
			{
				var lookupReference = new LookupReference();
				while (reader.MoveToNextDescendant())
				{
					if (reader.CurrentNodeName == AttributeReferenceElement)
						lookupReference.Reference = (AttributeReference)SerializationManager.GetSurrogate(AttributeReferenceElement).Read(reader);
					else
					{
						DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);
						reader.Skip();
					}
				}
				reader.ReadEndElement();
				return lookupReference;
			}
			return null;
		}

		public override void Write(object obj, LancerXmlWriter writer)
		{
			var lookupReference = (LookupReference)obj;
			writer.WriteStartElement(XmlNamespace, ElementName);
			if (lookupReference.Reference != null)
				SerializationManager.GetSurrogate(lookupReference.Reference.GetType()).Write(lookupReference.Reference, writer);
			writer.WriteEndElement();
		}
	}

	/// <summary>
	/// Linguistics of a role: its names for one and for many.
	/// </summary>
	internal class LinguisticsSurrogate : Surrogate<SemanticModel>
	{
		private const string LinguisticsElement = "Linguistics";
		private const string SingularNameProperty = "SingularName";
		private const string PluralNameProperty = "PluralName";

		public LinguisticsSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

		protected internal override Type ObjectType => typeof(Linguistics);
		protected internal override string ElementName => LinguisticsElement;
		protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;

		public override object Read(LancerXmlReader reader)
		{
			if (reader.ReadStartElement(XmlNamespace, ElementName))
			{
				var linguistics = new Linguistics();
				while (reader.MoveToNextDescendant())
				{
					if (reader.CurrentNodeName == SingularNameProperty)
						linguistics.SingularName = reader.ReadStringElement(XmlNamespace, SingularNameProperty);
					else if (reader.CurrentNodeName == PluralNameProperty)
						linguistics.PluralName = reader.ReadStringElement(XmlNamespace, PluralNameProperty);
					else
					{
						DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);
						reader.Skip();
					}
				}
				reader.ReadEndElement();
				return linguistics;
			}
			return null;
		}

		public override void Write(object obj, LancerXmlWriter writer)
		{
			writer.WriteStartElement(XmlNamespace, ElementName);
			var linguistics = (Linguistics)obj;
			writer.WriteElementIfNotDefault(XmlNamespace, SingularNameProperty, linguistics.SingularName);
			writer.WriteElementIfNotDefault(XmlNamespace, PluralNameProperty, linguistics.PluralName);
			writer.WriteEndElement();
		}
	}
}
