/*
 * Ties VariationCollection to the "Variations" element in the semantic-model namespace. Reading
 * and writing the items is left to the CollectionSurrogate base, with Definition.Attribute as the
 * item type.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;


namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
	/// <summary>
	/// The namespace qualifier keeps Definition.Attribute apart from System.Attribute, which the
	/// using System directive also brings into scope.
	/// </summary>
	internal class VariationCollectionSurrogate : CollectionSurrogate<SemanticModel,Definition.Attribute>
	{
		#region Private Fields

		private const string VariationsElement = "Variations";

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="VariationCollectionSurrogate"/> class.
		/// </summary>
		/// <param name="serializationManager"></param>
		public VariationCollectionSurrogate(SerializationManager<SemanticModel> serializationManager)
			: base(serializationManager)
		{
		}

		#endregion

		#region Properties

		protected internal override Type ObjectType
		{
			get
			{
				return typeof(VariationCollection);
			}
		}

		protected internal override string ElementName
		{
			get
			{
				return VariationsElement;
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
