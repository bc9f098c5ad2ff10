/*
 * Ties the SubtotalSetCollection type to the "SubtotalSets" element in the semantic-model
 * namespace. Reading and writing the items is left to the CollectionSurrogate base, with
 * SubtotalSet as the item type.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;


namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
	internal class SubtotalSetCollectionSurrogate : CollectionSurrogate<SemanticModel, SubtotalSet>
	{
		#region Private Fields

		private const string SubtotalSetsElement = "SubtotalSets";

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="SubtotalSetCollectionSurrogate"/> class.
		/// </summary>
		/// <param name="serializationManager"></param>
		public SubtotalSetCollectionSurrogate(SerializationManager<SemanticModel> serializationManager)
			: base(serializationManager)
		{
		}

		#endregion

		#region Properties

		protected internal override Type ObjectType
		{
			get
			{
				// ObjectType names the collection class, while the generic argument of the base
				// names the item class.
				return typeof(SubtotalSetCollection);
			}
		}

		protected internal override string ElementName
		{
			get
			{
				return SubtotalSetsElement;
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
