/*
 * Ties SubtotalSetMeasureCollection to the "SubtotalMeasureGroups" element in the semantic-model
 * namespace. Item handling is left to the CollectionSurrogate base, with SubtotalSetMeasureItem as
 * the item type.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
	internal class SubtotalSetMeasureCollectionSurrogate : CollectionSurrogate<SemanticModel, SubtotalSetMeasureItem>
	{
		#region Private Fields

		private const string SubtotalMeasureGroupsProperty = "SubtotalMeasureGroups";

		#endregion

		#region Constructors

		public SubtotalSetMeasureCollectionSurrogate(SerializationManager<SemanticModel> serializationManager)
			: base(serializationManager)
		{
		}

		#endregion

		#region Properties

		protected internal override Type ObjectType
		{
			get
			{
				return typeof(SubtotalSetMeasureCollection);
			}
		}

		protected internal override string ElementName
		{
			get
			{
				// This equals the name SubtotalSetSurrogate passes to GetSurrogate when it reads a
				// SubtotalMeasureGroups child.
				return SubtotalMeasureGroupsProperty;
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
	}
}
