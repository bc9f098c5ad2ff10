/*
 * Extends the shared column schema with an XML column type and an XPath string, both read from
 * JSON by XmlConnectionImpl.
 */
using Newtonsoft.Json;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Xml.Internal;

namespace GrapeCity.Enterprise.Data.DataSource.Xml
{
    public class XmlColumnSchema : ColumnSchema
    {
        public XmlColumnType ColumnType { get; set; }

        public string XPath { get; set; }
    }
}
