using System;
using System.IO;
using System.Text;
using System.Xml;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization;

/// <summary>
/// Provides methods to serialize and deserialize <see cref="SemanticQuery"/> objects.
/// </summary>
public class SemanticQuerySerializationManager
{
    private readonly SemanticModelSerializationManager _manager = new SemanticModelSerializationManager();

    /// <summary>
    /// Deserializes a semantic query from the specified file.
    /// </summary>
    /// <remarks>
    /// The complete semantic model metadata MUST be loaded before calling this method.
    /// </remarks>
    /// <param name="fileName">
    /// The name of the XML file to load.
    /// </param>
    /// <returns>
    /// The deserialized semantic query.
    /// </returns>
    /// <exception cref="SerializationException">
    /// The document contains invalid XML definition of the semantic query.
    /// </exception>
    public SemanticQuery? Read(string fileName)
    {
        // An empty file name also raises ArgumentNullException, not ArgumentException.
        if (string.IsNullOrEmpty(fileName))
            throw new ArgumentNullException(nameof(fileName));

        using XmlTextReader reader = new XmlTextReader(new FileInfo(fileName).FullName);
        // Clearing the resolver stops external DTDs and entities from being fetched while the file
        // is parsed.
        reader.XmlResolver = null;
        return this.Read(reader);
    }

    /// <summary>
    /// Deserializes a semantic query from the given <see cref="XmlReader"/> object.
    /// </summary>
    /// <remarks>
    /// The complete semantic model metadata MUST be loaded before calling this method.
    /// </remarks>
    /// <param name="reader">
    /// The <see cref="XmlReader"/> object to create the semantic query.
    /// </param>
    /// <returns>
    /// The deserialized semantic query.
    /// </returns>
    /// <exception cref="SerializationException">
    /// The document contains invalid XML definition of the semantic query.
    /// </exception>
    public SemanticQuery? Read(XmlReader reader)
    {
        if (reader == null)
            throw new ArgumentNullException(nameof(reader));

        // This calls the query surrogate directly, not the manager's Read. It runs without the
        // manager lock, and errors are not wrapped into SerializationException or given a line
        // position.
        return (SemanticQuery?)this._manager.GetSurrogate(typeof(SemanticQuery)).Read(XmlWriterHelper.CreateLancerXmlReader(reader));
    }

    /// <summary>
    /// Serializes the specified semantic query to the specified XML file.
    /// </summary>
    /// <param name="element">
    /// The semantic query to serialize.
    /// </param>
    /// <param name="fileName">
    /// The file to which to serialize. Existing files are overwritten.
    /// </param>
    /// <exception cref="SerializationException">
    /// An error occured during the serialization.
    /// </exception>
    public void Write(SemanticQuery element, string fileName)
    {
        if (string.IsNullOrEmpty(fileName))
            throw new ArgumentNullException(nameof(fileName));

        using XmlTextWriter writer = new XmlTextWriter(new FileInfo(fileName).FullName, Encoding.Default);
        writer.Formatting = Formatting.Indented;
        this.Write(element, writer);
    }

    /// <summary>
    /// Serializes the specified semantic query into an <see cref="XmlWriter"/>.
    /// </summary>
    /// <param name="element">
    /// The semantic query to serialize.
    /// </param>
    /// <param name="writer">
    /// The <see cref="XmlWriter"/> to which to serialize.
    /// </param>
    /// <exception cref="SerializationException">
    /// An error occured during the serialization.
    /// </exception>
    public void Write(SemanticQuery element, XmlWriter writer)
    {
        if (writer == null)
            throw new ArgumentNullException(nameof(writer));

        if (element is null)
            throw new ArgumentNullException(nameof(element));

        // Like the reader, this goes straight to the surrogate, so failures reach the caller
        // unwrapped.
        this._manager.GetSurrogate(typeof(SemanticQuery))
            .Write(element, XmlWriterHelper.CreateLancerXmlWriter(writer));
    }
}
