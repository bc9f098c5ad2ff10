using System.Xml;
using System.Xml.Schema;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
	/// <summary>
	/// A set of static methods for creating Lancer Xml readers and writers.
	/// </summary>
	public class XmlWriterHelper
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlWriterHelper"/> class.
		/// </summary>
		private XmlWriterHelper()
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Create a new instance of the Lancer-defined XmlReader class.
		/// </summary>
		/// <param name="reader">The reader to read from.</param>
		/// <returns>The new Lancer-defined XmlReader.</returns>
		public static LancerXmlReader CreateLancerXmlReader(XmlReader reader)
		{
			return new LancerXmlReader(reader);
		}

		/// <summary>
		/// Create a new instance of the Lancer-defined XmlWriter class.
		/// </summary>
		/// <param name="writer">The stream to write to.</param>
		/// <returns>The new Lancer-defined XmlWriter.</returns>
		public static LancerXmlWriter CreateLancerXmlWriter(XmlWriter writer)
		{
			return new LancerXmlWriter(writer);
		}

		#endregion
	}
}
