/*
 * Reads and writes ValidValues as a "ValidValues" element holding a LookupReference or
 * ParameterValues child, each handled by a surrogate the manager resolves by type. Reading fills
 * whichever children appear and logs and skips unknown ones. Writing emits at most one of the two
 * and prefers the lookup reference.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;
namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
	/// <summary>
	/// Represents a valid values object serialization.
	/// </summary>
	internal class ValidValuesSurrogate : Surrogate<SemanticModel>
	{
		#region Private Fields

		private const string ValidValuesElement = "ValidValues";
		private const string ReferenceProperty = "LookupReference";
		private const string ParameterValuesProperty = "ParameterValues";

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ValidValuesSurrogate"/> class.
		/// </summary>
		/// <param name="serializationManager"></param>
		public ValidValuesSurrogate(SerializationManager<SemanticModel> serializationManager)
			: base(serializationManager)
		{
		}

		#endregion

		#region Properties

		protected internal override Type ObjectType
		{
			get
			{
				return typeof(ValidValues);
			}
		}

		protected internal override string ElementName
		{
			get
			{
				return ValidValuesElement;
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
		/// Read the xml file into the valid values object.
		/// </summary>
		/// <returns>valid values object</returns>
		public override object Read(LancerXmlReader reader)
		{
			// When ReadStartElement reports false, nothing is built and Read returns null.
			if (reader.ReadStartElement(XmlNamespace, ElementName))
			{
				var validValues = new ValidValues();

				while (reader.MoveToNextDescendant())
				{
					Surrogate<SemanticModel> surrogate;
					switch (reader.CurrentNodeName)
					{
						case ReferenceProperty:
							// The surrogate is found by type, not by the element name matched in
							// the switch.
							surrogate = this.SerializationManager.GetSurrogate(typeof(LookupReference));
							validValues.LookupReference = (LookupReference)surrogate.Read(reader);
							// Links the reference back to the ValidValues that owns it.
							validValues.LookupReference.ParentValidValues = validValues;
							break;

						case ParameterValuesProperty:
							surrogate = this.SerializationManager.GetSurrogate(typeof(ParameterValueCollection));
							// A new collection each time means a second ParameterValues child
							// replaces the first instead of appending: children with two and then
							// three values leave three.
							validValues.Values = new ParameterValueCollection();
							validValues.Values.AddRange((IEnumerable<ParameterValue>)surrogate.Read(reader));
							break;
						default:
							DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);
							reader.Skip();
							break;
					}
				}
				reader.ReadEndElement();
				return validValues;
			}
			return null;
		}

		/// <summary>
		/// Writes the structure of this element to an XML file.
		/// </summary>
		/// <param name="obj">valid values object</param>
		/// <param name="writer">writer to write to an XML file</param>
		public override void Write(object obj, LancerXmlWriter writer)
		{
			var validValues = (ValidValues)obj;

			writer.WriteStartElement(XmlNamespace, ElementName);
			// If both are set, only the lookup reference is written, so the XML for a ValidValues
			// with a lookup and values keeps just the lookup. If neither is set, the element is
			// written with no content.
			if (validValues.LookupReference != null)
			{
				this.SerializationManager.GetSurrogate(validValues.LookupReference.GetType()).Write(validValues.LookupReference, writer);
			}
			else if (validValues.Values != null)
			{
				this.SerializationManager.GetSurrogate(validValues.Values.GetType()).Write(validValues.Values, writer);
			}
			writer.WriteEndElement();
		}
		#endregion
	}
}
