using System;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
	/// <summary>
	/// Subtotal SubtotalMeasureGroup Surrogate for semantic serialize .
	/// </summary>
	public class SubtotalSetMeasureItemSurrogate : Surrogate<SemanticModel>
	{
		#region Private Fields

		private const string MeasureGroupNameProperty = "MeasureName";

		#endregion

		#region Constructors

		public SubtotalSetMeasureItemSurrogate(SerializationManager<SemanticModel> serializationManager)
			: base(serializationManager)
		{
		}

		#endregion

		#region Properties

		protected internal override Type ObjectType
		{
			get
			{
				return typeof(SubtotalSetMeasureItem);
			}
		}

		protected internal override string ElementName
		{
			get
			{
				return MeasureGroupNameProperty;
			}
		}

		protected override XmlNamespace XmlNamespace
		{
			get
			{
				return Serialization.XmlNamespace.SemanticModelNamespace;
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Read the xml file into the subtotalMeasure object.
		/// </summary>
		/// <returns>subtotalMeasure object</returns>
		public override object Read(LancerXmlReader reader)
		{
			// Leaves the reader untouched and returns null when the node is not MeasureName in the
			// model namespace.
			if (reader.CurrentNodeName == ElementName && reader.CheckCurrentNodeNamespace(XmlNamespace))
			{
				var subtotalMeasureGroup = new SubtotalSetMeasureItem();
				subtotalMeasureGroup.MeasureName = reader.ReadStringElement(XmlNamespace, MeasureGroupNameProperty);
				return subtotalMeasureGroup;
			}

			return null;
		}

		/// <summary>
		/// Writes the structure of this element to an XML file.
		/// </summary>
		/// <param name="obj">the subtotalMeasure object</param>
		/// <param name="writer">writer to write to an XML file</param>
		public override void Write(object obj, LancerXmlWriter writer)
		{
			var subtotalMeasureGroup = (SubtotalSetMeasureItem)obj;
			// Only the value element is written; the collection surrogate writes the surrounding
			// element.
			writer.WriteElement(XmlNamespace, MeasureGroupNameProperty, subtotalMeasureGroup.MeasureName);
		}
		#endregion
	}
}
