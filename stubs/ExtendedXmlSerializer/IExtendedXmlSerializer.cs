// Stand-in for ExtendedXmlSerializer's serializer interface (library not served by NuGet): only the members the code base calls.
using System.IO;
using System.Xml;
using ExtendedXmlSerializer.ExtensionModel.Content;
using ExtendedXmlSerializer.ExtensionModel.Xml;

namespace ExtendedXmlSerializer
{
    public interface IExtendedXmlSerializer
    {
        string Serialize(XmlWriterSettings settings, object instance);
        T Deserialize<T>(TextReader reader);
    }

    internal sealed class Serializer : IExtendedXmlSerializer
    {
        private readonly ContentReader _reader;
        private readonly ContentWriter _writer;

        public Serializer(ContentReader reader, ContentWriter writer)
        {
            _reader = reader;
            _writer = writer;
        }

        public string Serialize(XmlWriterSettings settings, object instance) => _writer.Write(settings, instance);

        public T Deserialize<T>(TextReader reader) => (T)_reader.Read(typeof(T), reader);
    }
}
