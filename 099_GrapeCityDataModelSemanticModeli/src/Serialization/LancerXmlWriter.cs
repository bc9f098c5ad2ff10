using System;
using System.Globalization;
using System.Xml;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
	/// <summary>
	/// Wraps an XmlWriter and writes values in the form LancerXmlReader reads them back.
	/// </summary>
	public sealed class LancerXmlWriter : IDisposable
	{
		private readonly XmlWriter _writer;

		internal LancerXmlWriter(XmlWriter writer)
		{
			if (writer == null) throw new ArgumentNullException("writer");
			_writer = writer;
		}

		public XmlWriter XmlWriter { get { return _writer; } }

		public void WriteStartElement(XmlNamespace xmlNamespace, string elementName)
		{
			_writer.WriteStartElement(xmlNamespace.Prefix, elementName, xmlNamespace.Uri);
		}

		public void WriteEndElement() { _writer.WriteEndElement(); }

		public void WriteComment(string text) { _writer.WriteComment(text); }

		public void WriteNamespace(XmlNamespace xmlNamespace)
		{
			if (string.IsNullOrEmpty(xmlNamespace.Prefix))
				_writer.WriteAttributeString("xmlns", xmlNamespace.Uri);
			else
				_writer.WriteAttributeString("xmlns", xmlNamespace.Prefix, null, xmlNamespace.Uri);
		}

		public void WriteAttribute(XmlNamespace xmlNamespace, string name, object value)
		{
			// Attributes are unqualified, as LancerXmlReader reads them by local name.
			_writer.WriteAttributeString(name, FormatValue(value));
		}

		/// <summary>
		/// Writes an attribute qualified by the given namespace (declared where needed), whose
		/// prefix LancerXmlReader.ReadStringAttributeValueLookupNamespace reads back.
		/// </summary>
		public void WriteQualifiedAttribute(XmlNamespace xmlNamespace, string name, object value)
		{
			_writer.WriteAttributeString(xmlNamespace.Prefix, name, xmlNamespace.Uri, FormatValue(value));
		}

		public void WriteAttributeIfNotDefault(XmlNamespace xmlNamespace, string name, object value)
		{
			if (!IsDefault(value))
				WriteAttribute(xmlNamespace, name, value);
		}

		/// <summary>
		/// Writes an attribute of the given namespace whose value is a name qualified by another
		/// namespace (such as xsi:type="xsd:string"), as the element's first attribute and with the
		/// value namespace's own prefix, declared after it where no ancestor declares it: the way
		/// LancerXmlReader.ReadAnotherNamespaceStringValue reads it.
		/// </summary>
		public void WriteAttributeWithAnotherNamespaceValue(XmlNamespace xmlNamespace, string name, XmlNamespace valueXmlNamespace, string value)
		{
			var declared = _writer.LookupPrefix(valueXmlNamespace.Uri) == valueXmlNamespace.Prefix;
			_writer.WriteAttributeString(xmlNamespace.Prefix, name, xmlNamespace.Uri, valueXmlNamespace.Prefix + ":" + value);
			if (!declared)
				WriteNamespace(valueXmlNamespace);
		}

		public void WriteGuidStartsWithGAttribute(XmlNamespace xmlNamespace, string name, Guid value)
		{
			_writer.WriteAttributeString(name, "G" + value.ToString("N"));
		}

		public void WriteGuidStartsWithGElement(XmlNamespace xmlNamespace, string elementName, Guid value)
		{
			WriteStartElement(xmlNamespace, elementName);
			_writer.WriteString("G" + value.ToString("N"));
			WriteEndElement();
		}

		public void WriteElement(XmlNamespace xmlNamespace, string elementName, object value)
		{
			WriteStartElement(xmlNamespace, elementName);
			_writer.WriteString(FormatValue(value));
			WriteEndElement();
		}

		/// <summary>
		/// Leaves out null, empty strings and the default of a value type, so that a missing
		/// element reads back as the default.
		/// </summary>
		public void WriteElementIfNotDefault(XmlNamespace xmlNamespace, string elementName, object value)
		{
			if (!IsDefault(value))
				WriteElement(xmlNamespace, elementName, value);
		}

		public void WriteValue(object value) { _writer.WriteString(FormatValue(value)); }

		public void Flush() { _writer.Flush(); }

		public void Dispose() { _writer.Flush(); }

		private static bool IsDefault(object value)
		{
			if (value == null) return true;
			if (value is string s) return s.Length == 0;
			var type = value.GetType();
			if (type.IsValueType) return value.Equals(Activator.CreateInstance(type));
			return false;
		}

		private static string FormatValue(object value)
		{
			switch (value)
			{
				case null: return string.Empty;
				case string s: return s;
				case bool b: return XmlConvert.ToString(b);
				case CultureInfo c: return c.Name;
				case DateTime d: return d.ToString(CultureInfo.InvariantCulture);
				case byte[] bytes: return System.Text.Encoding.Default.GetString(bytes);
				case XmlQualifiedName q: return "xs:" + q.Name;
				case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
				default: return value.ToString();
			}
		}
	}
}
