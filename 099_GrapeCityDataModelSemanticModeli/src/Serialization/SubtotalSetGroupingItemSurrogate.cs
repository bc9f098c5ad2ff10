using System;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
	/// <summary>
	/// Maps one grouping item to a single GroupingName text element with no wrapper of its own.
	/// </summary>
	internal class SubtotalSetGroupingItemSurrogate : Surrogate<SemanticModel>
	{
		#region Private Fields

		private const string GroupingNameProperty = "GroupingName";

		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="SubtotalSetGroupingItemSurrogate"/> class.
		/// </summary>
		/// <param name="serializationManager"></param>
		public SubtotalSetGroupingItemSurrogate(SerializationManager<SemanticModel> serializationManager)
			: base(serializationManager)
		{
		}
		#endregion

		#region Properties
		protected internal override Type ObjectType
		{
			get
			{
				return typeof(SubtotalSetGroupingItem);
			}
		}

		/// <summary>
		/// The element name is the GroupingName value element itself, because the item has no
		/// wrapper element.
		/// </summary>
		protected internal override string ElementName
		{
			get
			{
				return GroupingNameProperty;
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
		/// Read the xml file into the subtotalsetGroup object.
		/// </summary>
		/// <returns>subtotal object</returns>
		public override object Read(LancerXmlReader reader)
		{
			// Checks name and namespace without consuming, so a mismatched node is left for the
			// caller and null is returned.
			if (reader.CurrentNodeName == ElementName && reader.CheckCurrentNodeNamespace(XmlNamespace))
			{
				var subtotalSetGroup = new SubtotalSetGroupingItem();
				subtotalSetGroup.GroupingName = reader.ReadStringElement(XmlNamespace, GroupingNameProperty);
				return subtotalSetGroup;
			}

			return null;
		}

		/// <summary>
		/// Writes the structure of this element to an XML file.
		/// </summary>
		/// <param name="obj">the subtotalsetGroup object</param>
		/// <param name="writer">writer to write to an XML file</param>
		public override void Write(object obj, LancerXmlWriter writer)
		{
			var subtotalSetGroup = (SubtotalSetGroupingItem)obj;
			// Writes only the value element; the enclosing SubtotalGroupings element comes from
			// the collection surrogate.
			writer.WriteElement(XmlNamespace, GroupingNameProperty, subtotalSetGroup.GroupingName);
		}
		#endregion
	}
}
