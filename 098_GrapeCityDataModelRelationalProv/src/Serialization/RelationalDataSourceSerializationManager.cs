/*
 * Reads and writes a single relational data source as XML, either from a file path or from an
 * existing reader or writer. The file overloads open the file and pass it on to the reader and
 * writer overloads. Those wrap the reader or writer and hand the work to the surrogate that the
 * shared data source view manager holds for RelationalDataSource.
 */
using GrapeCity.DataModel.RelationalProvider.Data;
using GrapeCity.DataModel.SemanticModeling.Serialization;
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace GrapeCity.DataModel.RelationalProvider.Serialization
{
	public class RelationalDataSourceSerializationManager
	{
		public RelationalDataSource Read(string fileName)
		{
			if (string.IsNullOrEmpty(fileName)) throw new ArgumentNullException("fileName");

			using (var reader = new XmlTextReader(new FileInfo(fileName).FullName))
			{
				// A null resolver stops the reader from fetching external DTDs or entities that
				// the file refers to.
				reader.XmlResolver = null;
				return Read(reader);
			}
		}

		public RelationalDataSource Read(XmlReader reader)
		{
			if (reader == null) throw new ArgumentNullException("reader");
			return (RelationalDataSource) DataSourceViewSerializationManager.Instance.GetSurrogate(typeof(RelationalDataSource)).Read(XmlWriterHelper.CreateLancerXmlReader(reader));
		}

		public void Write(RelationalDataSource element, string fileName)
		{
			if (string.IsNullOrEmpty(fileName)) throw new ArgumentNullException("fileName");

			// Encoding.Default is the platform's default encoding. The using block disposes the
			// writer, which flushes the output to the file.
			using (var writer = new XmlTextWriter(new FileInfo(fileName).FullName, Encoding.Default))
			{
				writer.Formatting = Formatting.Indented;
				Write(element, writer);
			}
		}
		public void Write(RelationalDataSource element, XmlWriter writer)
		{
			if (writer == null) throw new ArgumentNullException("writer");
			if (element == null) throw new ArgumentNullException("element");
			DataSourceViewSerializationManager.Instance.GetSurrogate(typeof(RelationalDataSource)).Write(element, XmlWriterHelper.CreateLancerXmlWriter(writer));
		}

		public static RelationalDataSourceSerializationManager Instance { get { return _instance; } }
		private static readonly RelationalDataSourceSerializationManager _instance = new RelationalDataSourceSerializationManager();
	}
}
