/*
 * Ties SubtotalSetGroupingCollection to the "SubtotalGroupings" element in the semantic-model
 * namespace. Item handling is left to the CollectionSurrogate base, with SubtotalSetGroupingItem
 * as the item type.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
	internal class SubtotalSetGroupingCollectionSurrogate : CollectionSurrogate<SemanticModel, SubtotalSetGroupingItem>
	{
		#region Private Fields

		private const string SubtotalGroupingsProperty = "SubtotalGroupings";

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="SubtotalSetGroupingCollectionSurrogate"/> class.
		/// </summary>
		/// <param name="serializationManager"></param>
		public SubtotalSetGroupingCollectionSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager)
		{
		}

		#endregion

		#region Properties

		protected internal override Type ObjectType
		{
			get
			{
				return typeof(SubtotalSetGroupingCollection);
			}
		}

		protected internal override string ElementName
		{
			get
			{
				// This equals the name SubtotalSetSurrogate passes to GetSurrogate when it reads a
				// SubtotalGroupings child.
				return SubtotalGroupingsProperty;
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
