/*
 * Rewrites a serialized model's XML and returns it as a new stream. Patch loads the document and,
 * when asked, sets the Version element and the first data source's ConnectionString. It then
 * writes the result, without an XML declaration or byte-order mark, into a MemoryStream rewound to
 * its start. The caller owns that stream; the input stream is only read.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi
{
        [MigrationInfo("ARS 12.2 release", @"ars9.sln", "RestApi", "ModelPatcher.cs")]
        internal static class ModelPatcher
        {
            public static MemoryStream Patch(Stream model, int? version, string connectionString = null)
            {
            if (model == null) throw new System.ArgumentNullException("model");

                XDocument document = XDocument.Load(model);
                MemoryStream returned;

                if (document.Root != null)
                {
                    XNamespace ns = document.Root.Name.Namespace;

                    if (version != null)
                    {
                        // Version lives in the root's own namespace. If absent, it is inserted as
                        // the root's first child, so version 7 gives a leading
                        // <Version>7</Version>; otherwise the existing value is overwritten using
                        // invariant culture.
                        XName versionTagName = ns + "Version";

                        XElement versionNode = document.Root.Element(versionTagName);

                        if (versionNode == null)
                        {
                            document.Root.AddFirst(new XElement(versionTagName, version));
                        }
                        else
                        {
                            versionNode.Value = version.Value.ToString(CultureInfo.InvariantCulture);
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(connectionString))
                    {
                        // Only the first DataSource element in document order, in the fixed
                        // data-source namespace, is patched. A whitespace-only string, a missing
                        // element or a missing ConnectionString child leaves the document
                        // unchanged.
                        var dataSource = document.Root.Descendants().FirstOrDefault(e => Equals(e.Name, Ns.DataSource + "DataSource"));

                        if (dataSource != null)
                        {
                            XElement connectionStringNode = dataSource.Element(Ns.DataSource + "ConnectionString");

                            if (connectionStringNode != null)
                            {
                                connectionStringNode.Value = connectionString;
                            }
                        }
                    }
                }

                returned = new MemoryStream();

                XmlWriterSettings settings =
                new XmlWriterSettings
                {
                    OmitXmlDeclaration = true,
                    Encoding = new System.Text.UTF8Encoding(false)
                };

                using (XmlWriter writer = XmlWriter.Create(returned, settings))
                {
                    document.WriteTo(writer);
                }

                returned.Flush();
                // Rewinds so the caller reads from the start; the writer was disposed above, which
                // flushed its output into the stream.
                returned.Seek(0, SeekOrigin.Begin);

                return returned;
            }

            private static class Ns
            {
                public static readonly XNamespace DataSource = "http://www.datadynamics.com/schemas/2008/9/datasource";
            }
        }
}
