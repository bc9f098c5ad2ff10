/*
 * Reads and writes a SubtotalSet as a "SubtotalSet" element that holds its grouping and measure
 * collections, each handled by a collection surrogate from the serialization manager. Reading
 * finds those surrogates by element name, and writing finds them by the runtime types of the
 * collections. Unknown children are logged as errors and skipped, so loading goes on.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
	/// <summary>
	/// Represents a Subtotal object serialization.
	/// </summary>
	internal class SubtotalSetSurrogate : Surrogate<SemanticModel>
	{
		#region Private Fields

		private const string SubtotalSetElement = "SubtotalSet";

		private const string SubtotalGroupingsProperty = "SubtotalGroupings";
		private const string SubtotalMeasureGroupsProperty = "SubtotalMeasureGroups";


		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="SubtotalSetSurrogate"/> class.
		/// </summary>
		/// <param name="serializationManager"></param>
		public SubtotalSetSurrogate(SerializationManager<SemanticModel> serializationManager)
			: base(serializationManager)
		{
		}

		#endregion

		#region Properties

		protected internal override Type ObjectType
		{
			get
			{
				return typeof(SubtotalSet);
			}
		}

		protected internal override string ElementName
		{
			get
			{
				return SubtotalSetElement;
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
		/// Read the xml file into the subtotal object.
		/// </summary>
		/// <returns>subtotal object</returns>
		public override object Read(LancerXmlReader reader)
		{
			// When ReadStartElement reports false, nothing is built and Read returns null.
			if (reader.ReadStartElement(XmlNamespace, ElementName))
			{
				var subtotalSet = new SubtotalSet();

				// Children may come in any order, and a repeated child appends: two
				// SubtotalGroupings elements with one item each leave two groupings.
				while (reader.MoveToNextDescendant())
				{
					Surrogate<SemanticModel> surrogate;
					switch (reader.CurrentNodeName)
					{
						case SubtotalGroupingsProperty:
							surrogate = this.SerializationManager.GetSurrogate(SubtotalGroupingsProperty);
							// The result of the collection surrogate is cast to the item sequence
							// and appended to whatever Groupings already holds.
							subtotalSet.Groupings.AddRange((IEnumerable<SubtotalSetGroupingItem>)surrogate.Read(reader));
							break;
						case SubtotalMeasureGroupsProperty:
							surrogate = this.SerializationManager.GetSurrogate(SubtotalMeasureGroupsProperty);
							subtotalSet.Measures.AddRange((IEnumerable<SubtotalSetMeasureItem>)surrogate.Read(reader));
							break;
						default:
							DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);
							reader.Skip();
							break;
					}
				}
				// The closing tag is consumed only after every child has been handled.
				reader.ReadEndElement();
				return subtotalSet;
			}
			return null;
		}

		/// <summary>
		/// Writes the structure of this element to an XML file.
		/// </summary>
		/// <param name="obj">the subtotal object</param>
		/// <param name="writer">writer to write to an XML file</param>
		public override void Write(object obj, LancerXmlWriter writer)
		{
			var subtotalSet = (SubtotalSet)obj;

			writer.WriteStartElement(XmlNamespace, ElementName);
			// Both collections are written on every call, groupings first, and the call is made
			// whether or not they hold items.
			this.SerializationManager.GetSurrogate(subtotalSet.Groupings.GetType()).Write(subtotalSet.Groupings, writer);
			this.SerializationManager.GetSurrogate(subtotalSet.Measures.GetType()).Write(subtotalSet.Measures, writer);
			writer.WriteEndElement();
		}
		#endregion
	}
}
