using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization;

/// <summary>
/// Provides methods to serialize and deserialize objects in a semantic model system.
/// </summary>
/// <typeparam name="TElement">
/// The specific <see cref="SemanticModel"/> type.
/// </typeparam>
public abstract class SerializationManager<TElement>
{
    /// <summary>
    /// A single lock per manager serializes all reads and writes on the instance, because
    /// surrogates are shared through the one table.
    /// </summary>
    private readonly object _sysLock = new object();
    /// <summary>
    /// Keys are mixed: element-name strings and Type objects. A string never equals a Type, so the
    /// two kinds of key cannot collide.
    /// </summary>
    private readonly Hashtable _surrogates = new Hashtable();

    /// <summary>
    /// Initializes a new instance of the <see cref="SerializationManager{TElement}"/> class.
    /// </summary>
    protected SerializationManager()
    {
    }

    #region Surrogate

    /// <summary>
    /// Adds a surrogate object indexed by it's element name.
    /// </summary>
    /// <param name="surrogate">
    /// The surrogate
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="surrogate"/> is null.
    /// </exception>
    /// <exception cref="ArgumentException">
    /// An object with the same key already exists in the surrogate collection.
    /// </exception>
    protected void AddSurrogateByElementName(Surrogate<TElement> surrogate)
    {
        if (surrogate == null)
            throw new ArgumentNullException(nameof(surrogate));

        _surrogates.Add(surrogate.ElementName, surrogate);
    }

    /// <summary>
    /// Adds a surrogate object indexed by it's object type.
    /// </summary>
    /// <param name="surrogate">
    /// The surrogate
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="surrogate"/> is null.
    /// </exception>
    /// <exception cref="ArgumentException">
    /// An object with the same key already exists in the surrogate collection.
    /// </exception>
    protected void AddSurrogateByObjectType(Surrogate<TElement> surrogate)
    {
        if (surrogate == null)
            throw new ArgumentNullException(nameof(surrogate));

        _surrogates.Add(surrogate.ObjectType, surrogate);
    }

    /// <summary>
    /// Gets the surrogate with the specified element name.
    /// </summary>
    /// <param name="elementName">
    /// The element name of the surrogate.
    /// </param>
    /// <returns>
    /// An object which is derived from the <see cref="Surrogate{TElement}" />.
    /// </returns>
    /// <exception cref="LancerException">
    /// A surrogate with the specified element name was not found.
    /// </exception>
    public Surrogate<TElement> GetSurrogate(string elementName)
    {
        // The Hashtable indexer returns null for a missing key, which is turned into a
        // LancerException here.
        Surrogate<TElement>? surrogate = (Surrogate<TElement>?)_surrogates[elementName];

        if (surrogate == null)
        {
            throw new LancerException(string.Format("The requested surrogate for the '{0}' element was not found.", elementName));
        }

        return surrogate;
    }

    /// <summary>
    /// Gets the surrogate with the specified object type.
    /// </summary>
    /// <param name="type">
    /// The object type of the surrogate.
    /// </param>
    /// <returns>
    /// An object which is derived from the <see cref="Surrogate{TElement}" />.
    /// </returns>
    /// <exception cref="LancerException">
    /// A surrogate with the specified type was not found.
    /// </exception>
    public Surrogate<TElement> GetSurrogate(Type type)
    {
        Surrogate<TElement>? surrogate = (Surrogate<TElement>?)_surrogates[type];

        if (surrogate == null)
        {
            throw new LancerException(string.Format("The requested surrogate for the '{0}' type was not found.", type.Name));
        }

        return surrogate;
    }

    #endregion Surrogate

    #region Read

    /// <summary>
    /// Deserializes the specific type of <see cref="SemanticModel"/> from the
    /// given XML file.
    /// </summary>
    /// <param name="fileName">
    /// The name of the XML file to load.
    /// </param>
    /// <returns>
    /// The newly created specific type of <see cref="SemanticModel"/> based on the
    /// given XML document.
    /// </returns>
    /// <exception cref="SerializationException">
    /// <list type="bullet">
    /// <item><description>A surrogate with the specified type was not found.</description></item>
    /// <item><description>A surrogate with the specified element name was not found.</description></item>
    /// <item><description>There was an error during deserializing the object.</description></item>
    /// <item><description>There was an error during deserializing the object because of invalid file format.</description></item>
    /// </list>
    /// </exception>
    public TElement? Read(string fileName)
    {
        if (string.IsNullOrEmpty(fileName))
            throw new ArgumentNullException(nameof(fileName));

        using XmlTextReader reader = new XmlTextReader(new FileInfo(fileName).FullName);
        // Stops external DTDs and entities from being fetched during parsing.
        reader.XmlResolver = null;
        return this.Read(new LancerXmlReader(reader));
    }

    /// <summary>
    /// Deserializes the specific type of <see cref="SemanticModel"/> from the
    /// specified <see cref="Stream"/> object.
    /// </summary>
    /// <param name="stream">
    /// The <see cref="Stream"/> object that contains the <see cref="SemanticModel"/> definition.
    /// </param>
    /// <returns>
    /// The newly created specific type of <see cref="SemanticModel"/> based on the
    /// given stream object.
    /// </returns>
    /// <exception cref="SerializationException">
    /// <list type="bullet">
    /// <item><description>A surrogate with the specified type was not found.</description></item>
    /// <item><description>A surrogate with the specified element name was not found.</description></item>
    /// <item><description>There was an error during deserializing the object.</description></item>
    /// <item><description>There was an error during deserializing the object because of invalid file format.</description></item>
    /// </list>
    /// </exception>
    public TElement? Read(Stream stream)
    {
        if (stream == null)
            throw new ArgumentNullException(nameof(stream));

        if (!stream.CanRead)
            throw new ArgumentException("The stream is not readable.");

        using XmlTextReader reader = new XmlTextReader(stream);
        reader.XmlResolver = null;
        return this.Read(new LancerXmlReader(reader));
    }

    /// <summary>
    /// Deserializes the specific type of <see cref="SemanticModel"/> from the given
    /// <see cref="LancerXmlReader"/> object.
    /// </summary>
    /// <param name="reader">
    /// The <see cref="LancerXmlReader"/> object to create the specific type of <see cref="SemanticModel"/>.
    /// </param>
    /// <returns>
    /// The newly created specific type of <see cref="SemanticModel"/> based on the
    /// given <see cref="LancerXmlReader"/>.
    /// </returns>
    /// <exception cref="SerializationException">
    /// <list type="bullet">
    /// <item><description>A surrogate with the specified type was not found.</description></item>
    /// <item><description>A surrogate with the specified element name was not found.</description></item>
    /// <item><description>There was an error during deserializing the object.</description></item>
    /// <item><description>There was an error during deserializing the object because of invalid file format.</description></item>
    /// </list>
    /// </exception>
    protected internal TElement? Read(LancerXmlReader reader)
    {
        lock (_sysLock)
        {
            try
            {
                // An input with no element returns default instead of throwing.
                if (reader.MoveToNextElement())
                {
                    // The root element name alone picks the surrogate, so any registered element
                    // can be the document root, not only the model.
                    return (TElement?)this.GetSurrogate(reader.CurrentNodeName!).Read(reader);
                }
            }
            catch (LancerException ex)
            {
                // Passing the reader records the line and position where parsing stopped.
                throw WrapException("Read operation has fault.", ex, reader);
            }
            catch (XmlException ex)
            {
                throw WrapException("Invalid file format.", ex, reader);
            }
            catch (Exception ex)
            {
                throw WrapException("There was an error during deserializing the object.", ex, reader);
            }
        }

        return default;
    }

    #endregion Read

    #region Write

    /// <summary>
    /// Serializes the specified element to the specified XML file.
    /// </summary>
    /// <param name="element">
    /// The element to serialize.
    /// </param>
    /// <param name="fileName">
    /// The file to which to serialize. Existing files are overwritten.
    /// </param>
    /// <exception cref="SerializationException">
    /// <list type="bullet">
    /// <item><description>A surrogate with the element's type was not found.</description></item>
    /// <item><description>An error occured during the serialization.</description></item>
    /// </list>
    /// </exception>
    public void Write(TElement element, string fileName)
    {
        if (string.IsNullOrEmpty(fileName))
            throw new ArgumentNullException(nameof(fileName));

        // For reference types this rejects null. For a value-type TElement it would also reject
        // the default value.
        if (object.Equals(element, default(TElement)))
            throw new ArgumentNullException(nameof(element));

        using XmlTextWriter writer = new XmlTextWriter(new FileInfo(fileName).FullName, Encoding.Default);
        writer.Formatting = Formatting.Indented;
        this.Write(element, new LancerXmlWriter(writer));
    }

    /// <summary>
    /// Serializes the specified element to the given stream object.
    /// </summary>
    /// <param name="element">
    /// The element to serialize.
    /// </param>
    /// <param name="stream">
    /// The stream object to which to serialize. Existing content of the stream is overwritten.
    /// </param>
    /// <exception cref="SerializationException">
    /// <list type="bullet">
    /// <item><description>A surrogate with the element's type was not found.</description></item>
    /// <item><description>An error occured during the serialization.</description></item>
    /// </list>
    /// </exception>
    public void Write(TElement element, Stream stream)
    {
        if (stream == null)
            throw new ArgumentNullException(nameof(stream));

        if (object.Equals(element, default(TElement)))
            throw new ArgumentNullException(nameof(element));

        if (!stream.CanWrite)
            throw new ArgumentException("The stream is not writable.");

        using XmlTextWriter writer = new XmlTextWriter(stream, Encoding.Default);
        this.Write(element, new LancerXmlWriter(writer));
    }

    /// <summary>
    /// Serializes the specified element into an <see cref="LancerXmlWriter"/> object.
    /// </summary>
    /// <param name="element">
    /// The element to serialize.
    /// </param>
    /// <param name="writer">
    /// The <see cref="LancerXmlWriter"/> object to which to serialize.
    /// </param>
    /// <exception cref="SerializationException">
    /// <list type="bullet">
    /// <item><description>A surrogate with the element's type was not found.</description></item>
    /// <item><description>An error occured during the serialization.</description></item>
    /// </list>
    /// </exception>
    protected internal void Write(TElement element, LancerXmlWriter writer)
    {
        lock (_sysLock)
        {
            try
            {
                // The lookup uses the runtime type, so a subclass of TElement needs its own
                // registered surrogate.
                this.GetSurrogate(element!.GetType()).Write(element, writer);
            }
            catch (LancerException ex)
            {
                // No reader is passed, so write errors carry no location and keep -1 for both
                // fields.
                throw WrapException("Write operation has fault.", ex);
            }
            catch (XmlException ex)
            {
                throw WrapException("Serialization of the object results invalid xml.", ex);
            }
            catch (Exception ex)
            {
                throw WrapException("There was an error during serializing the object.", ex);
            }
        }
    }

    #endregion Write

    /// <summary>
    /// The location fields are set only when a reader is given.
    /// </summary>
    private static SerializationException WrapException(string message, Exception innerException, LancerXmlReader? reader = null)
    {
        SerializationException serializationException = new SerializationException(message, innerException);
        if (reader != null)
        {
            serializationException.LineNumber = reader.LineNumber;
            serializationException.LinePosition = reader.LinePosition;
        }

        return serializationException;
    }
}
