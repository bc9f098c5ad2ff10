/*
 * Reads namespaced XML from a stream forward-only, can validate it against three schemas, and
 * offers helpers that read typed values from elements and from the current node's value. Two
 * reader references are kept: a core reader at fragment level, and a validating wrapper that all
 * navigation and reading go through when the settings ask for validation. The element helpers
 * share one pattern: an empty element is skipped and yields null or a default; otherwise the start
 * tag is matched by name and namespace, its text is parsed and the end tag is consumed.
 * ReadStartElement, MoveToNextDescendant and ReadEndElement share _descendantDepth to walk the
 * children of the element that is currently open. The value helpers first check that the given
 * namespace's prefix maps to its URI in the current scope, then parse the node's Value.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using GrapeCity.DataModel.SemanticModeling.Resources;
using static GrapeCity.DataModel.SemanticModeling.Serialization.Validation;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
	public sealed class LancerXmlReader : IDisposable
	{
		private readonly LancerXmlReaderSettings _settings;
		private readonly XmlReader _coreReader;
		private readonly XmlReader _validatingReader;
		/// <summary>
		/// Set only through the out argument of Validation.Wrap, so it stays null when validation
		/// is off or the XmlReader constructor was used; each use checks it for null.
		/// </summary>
		private readonly ValidationEventListener _validatingListener;
		private readonly GuidConverter _guidConverter = new GuidConverter();
		private readonly CultureInfoConverter _cultureInfoConverter = new CultureInfoConverter();
		/// <summary>
		/// The depth at which MoveToNextDescendant looks for child elements. While it is still -1
		/// no node can match, so that method reads to the end of input and returns false.
		/// </summary>
		private int _descendantDepth = -1;

		internal LancerXmlReader(Stream stream, LancerXmlReaderSettings settings)
		{
			_settings = settings;
			// The core reader never validates and uses fragment conformance, so input with several
			// top-level elements still reads.
			_coreReader = XmlReader.Create(stream, new XmlReaderSettings
			{
				ValidationType = ValidationType.None,
				ConformanceLevel = ConformanceLevel.Fragment,
			});
			// When validation is requested, the wrapper is the reader every member uses; otherwise
			// both fields point at the same core reader.
			_validatingReader = (settings == null || settings.ValidationType == ValidationType.None)
				? _coreReader
				: Validation.Wrap(_coreReader, _settings, GetSchemas(), out _validatingListener);
		}

		/// <summary>
		/// Permits to create a LancerXmlReader from a user created XmlReader.
		/// With this constructor, it's impossible to do the schema validation.
		/// </summary>
		internal LancerXmlReader(XmlReader reader)
		{
			if (reader == null) throw new ArgumentNullException("reader");

			// Both fields refer to the caller's reader, while _settings and _validatingListener
			// stay null, so GetCoreReader returns this reader unchanged.
			_coreReader = reader;
			_validatingReader = reader;
		}

		public LancerXmlReaderSettings Settings { get { return _settings; } }

		public string CurrentNodeName { get { return _validatingReader.LocalName; } }

		public bool IsCurrentNodeNamespaceAttribute
		{
			get
			{
				// Matches prefixed declarations such as xmlns:p and also the default declaration
				// named xmlns, but only while the reader sits on an attribute.
				if (_validatingReader.NodeType == XmlNodeType.Attribute &&
					(_validatingReader.Prefix == "xmlns" || _validatingReader.Name == "xmlns"))
					return true;
				return false;
			}
		}

		public bool IsEmptyElement { get { return _validatingReader.IsEmptyElement; } }

		public XmlReader GetCoreReader()
		{
			// With validation on, this reads the wrapper's private _validator and _xmlSchemaInfo
			// fields by reflection and calls XmlSchemaValidator.SkipToEndElement. That call stops
			// validation of the current element's content and resumes it in the parent's context.
			if (_settings != null && _settings.ValidationType != ValidationType.None)
			{
				try
				{
					var type = _validatingReader.GetType();
					var validator = (XmlSchemaValidator)type.InvokeMember(
						"_validator",
						BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField,
						null,
						_validatingReader,
						new object[0]);
					var xmlSchemaInfo = (XmlSchemaInfo)type.InvokeMember(
						"_xmlSchemaInfo",
						BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField,
						null,
						_validatingReader,
						new object[0]);

					validator.SkipToEndElement(xmlSchemaInfo);
				}
				catch
				{
					// If the reflection fails for any reason, warnings are suppressed and the
					// validating reader is returned instead; ReadEndElement turns suppression off
					// again.
					if (_validatingListener != null)
						_validatingListener.SuppressWarnings = true;
					return _validatingReader;
				}
			}

			return _coreReader;
		}

		/// <summary>
		/// Checks whether the passed XML namespace is associated with the currently active node.
		/// </summary>
		public bool CheckCurrentNodeNamespace(XmlNamespace xmlNamespace)
		{
			if (xmlNamespace == null) throw new ArgumentNullException("xmlNamespace");

			// MoveToContent moves past whitespace, comments and processing instructions to the
			// next content node before the checks.
			_validatingReader.MoveToContent();
			var uriViaPrefix = _validatingReader.LookupNamespace(xmlNamespace.Prefix);
			// Throws when the prefix is unbound or bound to another URI in scope; when it is bound
			// correctly, the result depends only on the element's own namespace.
			if (xmlNamespace.Uri != uriViaPrefix)
				throw new XmlException("The specified namespace is not associated with the current xml document.");

			if (_validatingReader.NamespaceURI == uriViaPrefix) return true;
			return false;
		}

		/// <summary>
		/// Reads the current node as namespace. Returns null if not associated.
		/// </summary>
		public XmlNamespace ReadNamespace()
		{
			// For xmlns:p="u" the result has prefix p; for xmlns="u" the prefix is empty; any
			// other node gives null.
			if (!IsCurrentNodeNamespaceAttribute) return null;
			return new XmlNamespace(_validatingReader.Prefix == "xmlns" ? _validatingReader.LocalName : string.Empty,
				_validatingReader.Value);
		}

		public bool ReadStartElement(XmlNamespace xmlNamespace, string elementName)
		{
			if (xmlNamespace == null) throw new ArgumentNullException("xmlNamespace");

			// IsStartElement calls MoveToContent first, so a mismatch returns false without
			// consuming the element, though leading whitespace has been passed.
			if (_validatingReader.IsStartElement(elementName, xmlNamespace.Uri))
			{
				if (!_validatingReader.IsEmptyElement)
				{
					// Children of the opened element sit one level deeper, and
					// MoveToNextDescendant stops at that depth.
					_descendantDepth = _validatingReader.Depth + 1;
					return true;
				}
				// An empty matching element has no children to walk, so it is consumed whole and
				// reported as false, and _descendantDepth is left unchanged.
				_validatingReader.Skip();
			}
			return false;
		}

		public bool MoveToNextAttribute() { return _validatingReader.MoveToNextAttribute(); }


		public string ReadStringAttribute(XmlNamespace xmlNamespace, string name)
		{
			// Looks the attribute up by local name and namespace URI and returns null when it is
			// absent; xmlNamespace must not be null.
			return _validatingReader.GetAttribute(name, xmlNamespace.Uri);
		}

		public bool MoveToNextDescendant()
		{
			// The current node is tested before any Read, so a child already at _descendantDepth
			// returns true without moving, and the caller must consume it before calling again.
			// Example: after ReadStartElement on a root at depth 0, the target depth is 1; each
			// depth-1 child returns true, deeper nodes are passed, and the root's end tag at depth
			// 0 returns false.
			do
			{
				if (_validatingReader.NodeType == XmlNodeType.Element)
				{
					if (_validatingReader.Depth == _descendantDepth)
						return true;
				}
				else
				{
					if (_validatingReader.Depth < _descendantDepth)
						return false;
				}
			} while (_validatingReader.Read());
			return false;
		}

		public bool MoveToNextElement()
		{
			do
			{
				// Returns at once when the current node is already an element, and returns false
				// only when input ends.
				if (_validatingReader.NodeType == XmlNodeType.Element) return true;
			} while (_validatingReader.Read());
			return false;
		}

		public bool MoveToNextNode()
		{
			do
			{
				// Every node type except Whitespace counts, including text, comments, end tags and
				// SignificantWhitespace.
				if (_validatingReader.NodeType != XmlNodeType.Whitespace) return true;
			} while (_validatingReader.Read());
			return false;
		}

		public void Skip() { _validatingReader.Skip(); }

		public void ReadEndElement()
		{
			// Clears the suppression that the fallback in GetCoreReader may have set.
			if (_validatingListener != null)
				_validatingListener.SuppressWarnings = false;

			// An end tag is consumed after its depth is recorded. An empty element has no separate
			// end tag, so Skip consumes it whole. Any other node throws.
			if (_validatingReader.NodeType == XmlNodeType.EndElement)
			{
				// Returns the walk to the closed element's own level so that its siblings are
				// found next: closing a child at depth 1 sets the target depth back to 1.
				_descendantDepth = _validatingReader.Depth;
				_validatingReader.ReadEndElement();
			}
			else if (_validatingReader.IsEmptyElement)
				_validatingReader.Skip();
			else throw new InvalidOperationException("The current node has no end element.");
		}

		public CultureInfo ReadCultureInfoElement(XmlNamespace xmlNamespace, string elementName)
		{
			if (xmlNamespace == null) throw new ArgumentNullException("xmlNamespace");

			// An empty element is skipped and gives null without its name being checked; otherwise
			// ReadStartElement throws XmlException when the name or namespace differs.
			if (_validatingReader.IsEmptyElement)
			{
				_validatingReader.Skip();
				return null;
			}
			// ReadString gathers the text content and stops at the end tag, which ReadEndElement
			// consumes; every typed element reader below uses these same three steps.
			_validatingReader.ReadStartElement(elementName, xmlNamespace.Uri);
			var result = ReadCultureInfoContent();
			_validatingReader.ReadEndElement();
			return result;
		}

		/// <summary>
		/// Reads the content of an element in the FHR xml serialization format.
		/// </summary>
		public string ReadStringElement(XmlNamespace xmlNamespace, string elementName)
		{
			if (xmlNamespace == null) throw new ArgumentNullException("xmlNamespace");

			if (_validatingReader.IsEmptyElement)
			{
				_validatingReader.Skip();
				return null;
			}
			_validatingReader.ReadStartElement(elementName, xmlNamespace.Uri);
			var result = ReadStringContent();
			_validatingReader.ReadEndElement();
			return result;
		}

		/// <summary>
		/// Reads the content of an element in the FHR serialization format.
		/// If the element not exist returns the first introduced option value.
		/// </summary>
		public T ReadEnumElement<T>(XmlNamespace xmlNamespace, string elementName) where T : struct
		{
			var result = ReadEnumElementImpl<T>(xmlNamespace, elementName);
			// An empty element falls back to the value at index 0 of Enum.GetValues for T.
			return result ?? (T)Enum.GetValues(typeof(T)).GetValue(0);
		}

		/// <summary>
		/// Returns null if not found.
		/// </summary>
		private T? ReadEnumElementImpl<T>(XmlNamespace xmlNamespace, string elementName) where T : struct
		{
			if (xmlNamespace == null) throw new ArgumentNullException("xmlNamespace");

			var type = typeof(T);
			if (_validatingReader.IsEmptyElement)
			{
				_validatingReader.Skip();
				return null;
			}
			_validatingReader.ReadStartElement(elementName, xmlNamespace.Uri);
			// Enum.Parse is case-sensitive, also accepts numeric text and comma-separated flag
			// names, and throws ArgumentException for an unknown name.
			var result = (T)ReadEnumContent(type);
			_validatingReader.ReadEndElement();
			return result;
		}

		public int? ReadInt32Element(XmlNamespace xmlNamespace, string elementName)
		{
			if (xmlNamespace == null) throw new ArgumentNullException("xmlNamespace");

			if (_validatingReader.IsEmptyElement)
			{
				_validatingReader.Skip();
				return null;
			}
			_validatingReader.ReadStartElement(elementName, xmlNamespace.Uri);
			var result = ReadInt32Content();
			_validatingReader.ReadEndElement();
			return result;
		}

		public decimal? ReadDecimalElement(XmlNamespace xmlNamespace, string elementName)
		{
			if (xmlNamespace == null) throw new ArgumentNullException("xmlNamespace");

			if (_validatingReader.IsEmptyElement)
			{
				_validatingReader.Skip();
				return null;
			}
			_validatingReader.ReadStartElement(elementName, xmlNamespace.Uri);
			// With the invariant culture, "1.5" always parses as one and a half; text beyond the
			// type's range throws OverflowException.
			var result = ReadDecimalContent();
			_validatingReader.ReadEndElement();
			return result;
		}

		public double? ReadDoubleElement(XmlNamespace xmlNamespace, string elementName)
		{
			if (xmlNamespace == null) throw new ArgumentNullException("xmlNamespace");

			if (_validatingReader.IsEmptyElement)
			{
				_validatingReader.Skip();
				return null;
			}
			_validatingReader.ReadStartElement(elementName, xmlNamespace.Uri);
			var result = ReadDoubleContent();
			_validatingReader.ReadEndElement();
			return result;
		}

		public bool? ReadBooleanElement(XmlNamespace xmlNamespace, string elementName)
		{
			if (xmlNamespace == null) throw new ArgumentNullException("xmlNamespace");

			if (_validatingReader.IsEmptyElement)
			{
				_validatingReader.Skip();
				return null;
			}
			_validatingReader.ReadStartElement(elementName, xmlNamespace.Uri);
			// bool.Parse accepts True or False in any letter case, while "1" or "0" throw
			// FormatException.
			var result = ReadBooleanContent();
			_validatingReader.ReadEndElement();
			return result;
		}

		public bool ReadBooleanElementWithDefault(XmlNamespace xmlNamespace, string elementName)
		{
			// Only text that parses to true gives true; an empty element gives null and so gives
			// false.
			return ReadBooleanElement(xmlNamespace, elementName) == true;
		}

		public DateTime? ReadDateTimeElement(XmlNamespace xmlNamespace, string elementName)
		{
			if (xmlNamespace == null) throw new ArgumentNullException("xmlNamespace");

			if (_validatingReader.IsEmptyElement)
			{
				_validatingReader.Skip();
				return null;
			}
			_validatingReader.ReadStartElement(elementName, xmlNamespace.Uri);
			var result = ReadDateTimeContent();
			_validatingReader.ReadEndElement();
			return result;
		}

		public byte[] ReadBinaryElement(XmlNamespace xmlNamespace, string elementName)
		{
			if (xmlNamespace == null) throw new ArgumentNullException("xmlNamespace");

			if (_validatingReader.IsEmptyElement)
			{
				_validatingReader.Skip();
				return null;
			}
			_validatingReader.ReadStartElement(elementName, xmlNamespace.Uri);
			// The bytes come from encoding the text with Encoding.Default, not from Base64
			// decoding.
			var result = ReadBinaryContent();
			_validatingReader.ReadEndElement();
			return result;
		}

		public Guid ReadGuidElement(XmlNamespace xmlNamespace, string elementName)
		{
			if (xmlNamespace == null) throw new ArgumentNullException("xmlNamespace");

			if (_validatingReader.IsEmptyElement)
			{
				_validatingReader.Skip();
				// Guid is not nullable in this signature, so an empty element gives Guid.Empty.
				return Guid.Empty;
			}
			_validatingReader.ReadStartElement(elementName, xmlNamespace.Uri);
			var result = ReadGuidContent();
			_validatingReader.ReadEndElement();
			return result;
		}

		public byte? ReadByteElement(XmlNamespace xmlNamespace, string elementName)
		{
			if (xmlNamespace == null) throw new ArgumentNullException("xmlNamespace");

			if (_validatingReader.IsEmptyElement)
			{
				_validatingReader.Skip();
				return null;
			}
			_validatingReader.ReadStartElement(elementName, xmlNamespace.Uri);
			// byte.Parse rejects values outside 0 to 255; "256" throws OverflowException.
			var result = ReadByteContent();
			_validatingReader.ReadEndElement();
			return result;
		}

		public short? ReadInt16Element(XmlNamespace xmlNamespace, string elementName)
		{
			if (xmlNamespace == null) throw new ArgumentNullException("xmlNamespace");

			if (_validatingReader.IsEmptyElement)
			{
				_validatingReader.Skip();
				return null;
			}
			_validatingReader.ReadStartElement(elementName, xmlNamespace.Uri);
			var result = ReadInt16Content();
			_validatingReader.ReadEndElement();
			return result;
		}

		public long? ReadInt64Element(XmlNamespace xmlNamespace, string elementName)
		{
			if (xmlNamespace == null) throw new ArgumentNullException("xmlNamespace");

			if (_validatingReader.IsEmptyElement)
			{
				_validatingReader.Skip();
				return null;
			}
			_validatingReader.ReadStartElement(elementName, xmlNamespace.Uri);
			var result = ReadInt64Content();
			_validatingReader.ReadEndElement();
			return result;
		}

		public float? ReadFloatElement(XmlNamespace xmlNamespace, string elementName)
		{
			if (xmlNamespace == null) throw new ArgumentNullException("xmlNamespace");

			if (_validatingReader.IsEmptyElement)
			{
				_validatingReader.Skip();
				return null;
			}
			_validatingReader.ReadStartElement(elementName, xmlNamespace.Uri);
			var result = ReadFloatContent();
			_validatingReader.ReadEndElement();
			return result;
		}

		public TimeSpan? ReadTimeSpanElement(XmlNamespace xmlNamespace, string elementName)
		{
			if (xmlNamespace == null) throw new ArgumentNullException("xmlNamespace");

			if (_validatingReader.IsEmptyElement)
			{
				_validatingReader.Skip();
				return null;
			}
			_validatingReader.ReadStartElement(elementName, xmlNamespace.Uri);
			// TimeSpan.Parse uses the current culture; "01:30:00" gives one and a half hours.
			var result = ReadTimeSpanContent();
			_validatingReader.ReadEndElement();
			return result;
		}

		public Uri ReadUriElement(XmlNamespace xmlNamespace, string elementName)
		{
			if (xmlNamespace == null) throw new ArgumentNullException("xmlNamespace");

			if (_validatingReader.IsEmptyElement)
			{
				_validatingReader.Skip();
				return null;
			}
			_validatingReader.ReadStartElement(elementName, xmlNamespace.Uri);
			// The Uri(string) constructor needs an absolute URI; relative text throws
			// UriFormatException.
			var result = ReadUriContent();
			_validatingReader.ReadEndElement();
			return result;
		}

		public XmlQualifiedName ReadXmlQualifiedNameElement(XmlNamespace xmlNamespace, string elementName)
		{
			if (xmlNamespace == null) throw new ArgumentNullException("xmlNamespace");

			if (_validatingReader.IsEmptyElement)
			{
				_validatingReader.Skip();
				return null;
			}
			_validatingReader.ReadStartElement(elementName, xmlNamespace.Uri);
			// Only the part after the first colon is kept and paired with the XSD namespace URI,
			// whatever the prefix: "xs:string" becomes string there. Text with no colon is kept
			// whole, because IndexOf gives -1 and the substring starts at 0.
			var result = ReadXmlQualifiedNameContent();
			_validatingReader.ReadEndElement();
			return result;
		}

		/// <summary>
		/// Reads XSD value in the FHR serialization format.
		/// </summary>
		public Guid ReadGuidStartsWithGElement(XmlNamespace xmlNamespace, string elementName)
		{
			if (xmlNamespace == null) throw new ArgumentNullException("xmlNamespace");

			if (_validatingReader.IsEmptyElement)
			{
				_validatingReader.Skip();
				return Guid.Empty;
			}
			_validatingReader.ReadStartElement(elementName, xmlNamespace.Uri);
			// The first character is dropped before conversion, so a G followed by a Guid's text
			// yields that Guid.
			var result = ReadGuidStartsWithGContent();
			_validatingReader.ReadEndElement();
			return result;
		}

		/// <summary>
		/// Reads the value of the attibute. Populate the associated xml namespace to out argument.
		/// </summary>
		public string ReadStringAttributeValueLookupNamespace(out XmlNamespace xmlNamespace)
		{
			xmlNamespace = null;
			// An unprefixed node leaves xmlNamespace null; a prefixed node gets its prefix paired
			// with the URI bound to it in scope.
			var prefix = _validatingReader.Prefix;
			if (!string.IsNullOrEmpty(prefix))
				xmlNamespace = new XmlNamespace(prefix, _validatingReader.LookupNamespace(prefix));
			return _validatingReader.Value;
		}

		public CultureInfo ReadCultureInfoValue(XmlNamespace xmlNamespace)
		{
			// The value readers parse Value of the current node, usually an attribute reached by
			// MoveToNextAttribute, and they do so only after CheckNamespace passes.
			CheckNamespace(xmlNamespace);
			return (CultureInfo)_cultureInfoConverter.ConvertFrom(_validatingReader.Value);
		}

		public object ReadEnumValue(Type enumType, XmlNamespace xmlNamespace)
		{
			CheckNamespace(xmlNamespace);
			return Enum.Parse(enumType, _validatingReader.Value);
		}

		public string ReadStringValue(XmlNamespace xmlNamespace)
		{
			CheckNamespace(xmlNamespace);
			return _validatingReader.Value;
		}

		public int ReadInt32Value(XmlNamespace xmlNamespace)
		{
			CheckNamespace(xmlNamespace);
			return int.Parse(_validatingReader.Value, CultureInfo.InvariantCulture);
		}

		public decimal ReadDecimalValue(XmlNamespace xmlNamespace)
		{
			CheckNamespace(xmlNamespace);
			return decimal.Parse(_validatingReader.Value, CultureInfo.InvariantCulture);
		}

		public double ReadDoubleValue(XmlNamespace xmlNamespace)
		{
			CheckNamespace(xmlNamespace);
			return double.Parse(_validatingReader.Value, CultureInfo.InvariantCulture);
		}

		public bool ReadBooleanValue(XmlNamespace xmlNamespace)
		{
			CheckNamespace(xmlNamespace);
			return bool.Parse(_validatingReader.Value);
		}

		public DateTime ReadDateTimeValue(XmlNamespace xmlNamespace)
		{
			CheckNamespace(xmlNamespace);
			return DateTime.Parse(_validatingReader.Value, CultureInfo.InvariantCulture);
		}

		public byte[] ReadBinaryValue(XmlNamespace xmlNamespace)
		{
			CheckNamespace(xmlNamespace);
			return Encoding.Default.GetBytes(_validatingReader.Value);
		}

		public Guid ReadGuidValue(XmlNamespace xmlNamespace)
		{
			CheckNamespace(xmlNamespace);
			return (Guid)_guidConverter.ConvertFrom(_validatingReader.Value);
		}

		public byte ReadByteValue(XmlNamespace xmlNamespace)
		{
			CheckNamespace(xmlNamespace);
			return byte.Parse(_validatingReader.Value, CultureInfo.InvariantCulture);
		}

		public short ReadInt16Value(XmlNamespace xmlNamespace)
		{
			CheckNamespace(xmlNamespace);
			return short.Parse(_validatingReader.Value, CultureInfo.InvariantCulture);
		}

		public long ReadInt64Value(XmlNamespace xmlNamespace)
		{
			CheckNamespace(xmlNamespace);
			return long.Parse(_validatingReader.Value, CultureInfo.InvariantCulture);
		}

		public float ReadFloatValue(XmlNamespace xmlNamespace)
		{
			CheckNamespace(xmlNamespace);
			return float.Parse(_validatingReader.Value, CultureInfo.InvariantCulture);
		}

		public TimeSpan ReadTimeSpanValue(XmlNamespace xmlNamespace)
		{
			CheckNamespace(xmlNamespace);
			return TimeSpan.Parse(_validatingReader.Value);
		}

		public Uri ReadUriValue(XmlNamespace xmlNamespace)
		{
			CheckNamespace(xmlNamespace);
			return new Uri(_validatingReader.Value);
		}

		public string ReadAnotherNamespaceStringValue(XmlNamespace xmlNamespace, XmlNamespace valueXmlNamespace)
		{
			CheckNamespace(xmlNamespace);
			if (valueXmlNamespace == null) throw new ArgumentNullException("valueXmlNamespace");

			// The value must look like prefix:name, with the text before the first colon equal to
			// the given prefix and that prefix bound to the given URI in scope; for p:Item the
			// result is Item.
			if (valueXmlNamespace.Prefix != _validatingReader.Value.Substring(0, _validatingReader.Value.IndexOf(':')) ||
				valueXmlNamespace.Uri != _validatingReader.LookupNamespace(valueXmlNamespace.Prefix))
				throw new ArgumentException("The specified namespace does not associated with the value of the current node.");

			return _validatingReader.Value.Substring(_validatingReader.Value.IndexOf(':') + 1);
		}


		/// <summary>
		/// Reads a value in the FHR serialization format. 
		/// </summary>
		public Guid ReadGuidStartsWithGValue(XmlNamespace xmlNamespace)
		{
			var s = ReadStringValue(xmlNamespace);
			s = s.Substring(1, s.Length - 1);
			return (Guid)_guidConverter.ConvertFrom(s);
		}

		private CultureInfo ReadCultureInfoContent()
		{
			return (CultureInfo)_cultureInfoConverter.ConvertFrom(_validatingReader.ReadString());
		}

		private object ReadEnumContent(Type enumType)
		{
			return Enum.Parse(enumType, _validatingReader.ReadString());
		}

		private string ReadStringContent() { return _validatingReader.ReadString(); }

		private int ReadInt32Content()
		{
			return int.Parse(_validatingReader.ReadString(), CultureInfo.InvariantCulture);
		}

		private decimal ReadDecimalContent()
		{
			return decimal.Parse(_validatingReader.ReadString(), CultureInfo.InvariantCulture);
		}

		private double ReadDoubleContent()
		{
			return double.Parse(_validatingReader.ReadString(), CultureInfo.InvariantCulture);
		}

		private bool ReadBooleanContent()
		{
			return bool.Parse(_validatingReader.ReadString());
		}

		private DateTime ReadDateTimeContent()
		{
			return DateTime.Parse(_validatingReader.ReadString(), CultureInfo.InvariantCulture);
		}

		private byte[] ReadBinaryContent() { return Encoding.Default.GetBytes(_validatingReader.ReadString()); }

		private Guid ReadGuidContent() { return (Guid)_guidConverter.ConvertFrom(_validatingReader.ReadString()); }

		private byte ReadByteContent()
		{
			return byte.Parse(_validatingReader.ReadString(), CultureInfo.InvariantCulture);
		}

		private short ReadInt16Content()
		{
			return short.Parse(_validatingReader.ReadString(), CultureInfo.InvariantCulture);
		}

		private long ReadInt64Content()
		{
			return long.Parse(_validatingReader.ReadString(), CultureInfo.InvariantCulture);
		}

		private float ReadFloatContent()
		{
			return float.Parse(_validatingReader.ReadString(), CultureInfo.InvariantCulture);
		}

		private TimeSpan ReadTimeSpanContent()
		{
			return TimeSpan.Parse(_validatingReader.ReadString());
		}

		private Uri ReadUriContent()
		{
			return new Uri(_validatingReader.ReadString());
		}

		private XmlQualifiedName ReadXmlQualifiedNameContent()
		{
			var value = _validatingReader.ReadString();
			return new XmlQualifiedName(
				value.Substring(value.IndexOf(':') + 1),
				XmlNamespace.Xsd.Uri);
		}

		private Guid ReadGuidStartsWithGContent()
		{
			var s = ReadStringContent();
			s = s.Substring(1, s.Length - 1);
			return (Guid)_guidConverter.ConvertFrom(s);
		}


		/// <summary>
		/// The current line number of the _validatingReader.
		/// </summary>
		public int LineNumber
		{
			get
			{
				// Returns -1 when the reader does not implement IXmlLineInfo, as a custom reader
				// given to the second constructor may not.
				if (_validatingReader is IXmlLineInfo)
					return (_validatingReader as IXmlLineInfo).LineNumber;
				return -1;
			}
		}

		/// <summary>
		/// The current line position of the _validatingReader.
		/// </summary>
		public int LinePosition
		{
			get
			{
				if (_validatingReader is IXmlLineInfo)
					return (_validatingReader as IXmlLineInfo).LinePosition;
				return -1;
			}
		}

		private void CheckNamespace(XmlNamespace xmlNamespace)
		{
			if (xmlNamespace == null) throw new ArgumentNullException("xmlNamespace");

			// Checks only that the prefix maps to the given URI in scope, not that the current
			// node uses that namespace.
			if (xmlNamespace.Uri != _validatingReader.LookupNamespace(xmlNamespace.Prefix))
				throw new ArgumentException("The specified namespace does not associated with the current node.");
		}

		/// <summary>
		/// Only _validatingReader is disposed; without a validation wrapper, it is the core reader
		/// itself.
		/// </summary>
		public void Dispose() { _validatingReader.Dispose(); }

		private static XmlSchemaSet GetSchemas()
		{
			// A new set holding the three schemas is built for each validating reader.
			var rss = new XmlSchemaSet();
			rss.Add(Schema.DataSource);
			rss.Add(Schema.DataSourceView);
			rss.Add(Schema.SemanticModeling);
			return rss;
		}
	}
}
