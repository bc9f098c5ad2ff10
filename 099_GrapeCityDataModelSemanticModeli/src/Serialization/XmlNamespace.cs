using System;
using System.Collections.Generic;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
	/// <summary>
	/// Represents an Xml namespace.
	/// </summary>
	public sealed class XmlNamespace
	{
		#region Fileds

		public static readonly XmlNamespace Xsi = new XmlNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
		public static readonly XmlNamespace Xsd = new XmlNamespace("xsd", "http://www.w3.org/2001/XMLSchema");
		public static readonly XmlNamespace DataSourceNamespace = new XmlNamespace(string.Empty, "http://www.datadynamics.com/schemas/2008/9/datasource");
		public static readonly XmlNamespace DataSourceViewNamespace = new XmlNamespace(string.Empty, "http://www.datadynamics.com/schemas/2008/9/datasourceview");
		public static readonly XmlNamespace SemanticModelNamespace = new XmlNamespace(string.Empty, "http://www.datadynamics.com/schemas/2008/9/semanticmodeling");
		private readonly string _prefix;
		private readonly string _uri;
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlNamespace"/> class.
		/// </summary>
		/// <param name="prefix">The prefix of the namespace.</param>
		/// <param name="uri">The URI of the namespace.</param>
		public XmlNamespace(string prefix, string uri)
		{
			if (uri == null)
			{
				throw new ArgumentNullException("uri");
			}

			// An empty URI is rejected; only the prefix may be empty, meaning the default
			// namespace.
			if (uri == string.Empty)
			{
				throw new ArgumentOutOfRangeException("uri");
			}

			if(prefix == null)
			{
				throw new ArgumentNullException("prefix");
			}

			// The reserved prefixes xml and xmlns are rejected; the check is case-sensitive.
			if (prefix == "xml" || prefix == "xmlns")
			{
				throw new ArgumentOutOfRangeException("prefix");
			}

			_uri = uri;
			_prefix = prefix;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlNamespace"/> class.
		/// </summary>
		/// <param name="uri">The URI of the namespace.</param>
		public XmlNamespace(string uri):this(string.Empty, uri)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the prefix of the namespace.
		/// </summary>
		public string Prefix
		{
			get
			{
				return _prefix;
			}
		}

		/// <summary>
		/// Gets the URI of the namespace.
		/// </summary>
		public string Uri
		{
			get
			{
				return _uri;
			}
		}

		#endregion
		
		#region Operator

		public override bool Equals(object obj)
		{
			if (object.ReferenceEquals(this, obj))
			{
				return true;
			}

			XmlNamespace other = obj as XmlNamespace;
			if (other == null)
			{
				return false;
			}

			if (!object.Equals(this._prefix, other._prefix))
			{
				return false;
			}

			if (!object.Equals(this._uri, other._uri))
			{
				return false;
			}

			return true;
		}

		public override int GetHashCode()
		{
			// Both fields are non-null from the constructor, so this never throws. This stays
			// consistent with Equals, which compares the same two fields.
			return _prefix.GetHashCode() + 29 * _uri.GetHashCode();
		}

		#endregion
	}

	public class XmlNamespaceCollection : List<XmlNamespace>
	{

	}
}
