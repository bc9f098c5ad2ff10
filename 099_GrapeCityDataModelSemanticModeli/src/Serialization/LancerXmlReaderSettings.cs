/*
 * Holds the reader's options: a validation mode and a validation event handler.
 */
using System.Xml;
using System.Xml.Schema;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
	public class LancerXmlReaderSettings
	{
		public ValidationType ValidationType;
		public ValidationEventHandler ValidationEventHandler;
	}
}
