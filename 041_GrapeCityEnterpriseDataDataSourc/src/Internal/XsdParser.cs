/*
 * Reads XSD schemas, compiles them into one set and flattens the element declarations of the last
 * schema enumerated into DataColumns. Parse sends each global element to ParseElement, which hands
 * it to the complex-type or simple-type handler. Those handlers recurse through sequences, simple
 * content and attributes, so nested element and attribute names become underscore-joined column
 * names. Column types come from XmlQualifiedNameToDataType or from a compiled simple type's value
 * type. Errors from compiling the set are swallowed, so parsing goes on with whatever type
 * information is available.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using System.Xml.Schema;

namespace GrapeCity.Enterprise.Data.DataSource.Xml.Internal
{
    /// <summary>
    /// parse xsd and convert to datatable schema
    /// </summary>
    internal class XsdParser
    {
        private IEnumerable<XmlReader> _readers;
        /// <summary>
        /// Joins parent and child names. An attribute id on element book becomes book_id.
        /// </summary>
        private readonly string connector = "_";
        
        public XsdParser(IEnumerable<XmlReader> xsdReaders)
        {
            _readers = xsdReaders;
        }

        /// <summary>
        /// Matches only the local name of the XSD built-in type and ignores its namespace. XSD byte
        /// is a signed 8-bit type, hence SByte. Every unlisted name, and the empty name of an
        /// inline type, falls back to String.
        /// </summary>
        private Type XmlQualifiedNameToDataType(XmlQualifiedName qualifiedName)
        {
            switch (qualifiedName.Name)
            {
                case "boolean":
                    return typeof(System.Boolean);
                case "byte":
                    return typeof(System.SByte);
                case "decimal":
                    return typeof(System.Decimal);
                case "int":
                    return typeof(System.Int32);
                case "integer":
                case "negativeInteger":
                case "nonNegativeInteger":
                case "nonPositiveInteger":
                case "positiveInteger":
                case "long":
                    return typeof(System.Int64);
                case "short":
                    return typeof(System.Int16);
                case "unsignedLong":
                    return typeof(System.UInt64);
                case "unsignedInt":
                    return typeof(System.UInt32);
                case "unsignedShort":
                    return typeof(System.UInt16);
                case "unsignedByte":
                    return typeof(System.Byte);
                case "dateTime":
                    return typeof(System.DateTime);
                default:
                    return typeof(System.String);
            }
        }
        
        // attribute -> DataColumn
        private IEnumerable<DataColumn> ParseAttribute(XmlSchemaAttribute attribute, string parentName)
        {
            var dataColumns = new List<DataColumn>();

            // An attribute with no name, such as one given only by reference, produces no column.
            if (!string.IsNullOrEmpty(attribute.Name))
            {
                var columnName = string.IsNullOrEmpty(parentName) ? attribute.Name : $"{parentName}{connector}{attribute.Name}";
                dataColumns.Add(new DataColumn(columnName, XmlQualifiedNameToDataType(attribute.SchemaTypeName)));
            }

            return dataColumns;
        }

        // attributes -> DataColumn[]
        private IEnumerable<DataColumn> ParseAttributes(XmlSchemaObjectCollection attributes, string parentName)
        {
            var dataColumns = new List<DataColumn>();
            foreach (var item in attributes)
            {
                if (item is XmlSchemaAttribute attr)
                {
                    var cols = ParseAttribute(attr, parentName);
                    // Concat keeps declaration order, so the columns follow the order of the
                    // schema.
                    dataColumns = dataColumns.Concat(cols).ToList();
                }
            }
            return dataColumns;
        }

        // sequence -> DataColumn[]
        private IEnumerable<DataColumn> ParseSequence(XmlSchemaSequence sequence, string parentName)
        {
            var dataColumns = new List<DataColumn>();
            foreach (var item in sequence.Items)
            {
                if (item is XmlSchemaElement element)
                {
                    var cols = ParseElement(element, parentName);
                    dataColumns = dataColumns.Concat(cols).ToList();
                }
            }

            return dataColumns;
        }

        // simpleContent -> DataColumn[]
        private IEnumerable<DataColumn> ParseSimpleContent(XmlSchemaSimpleContent simpleContent, string parentName)
        {
            var dataColumns = new List<DataColumn>();
            if (simpleContent.Content is XmlSchemaSimpleContentExtension extension)
            {
                // The element's own text content becomes a column under the element's name,
                // followed by its attributes. For example, price with a decimal base and a unit
                // attribute gives price (Decimal) and price_unit.
                dataColumns.Add(new DataColumn(parentName, XmlQualifiedNameToDataType(extension.BaseTypeName)));
                var attributes = ParseAttributes(extension.Attributes, parentName);
                dataColumns = dataColumns.Concat(attributes).ToList();
            }

            return dataColumns;
        }

        // complex type -> DataColumn[]
        private IEnumerable<DataColumn> ParseComplexType(XmlSchemaComplexType complexType, string parentName)
        {
            var dataColumns = new List<DataColumn>();
            // Only sequence content adds child element columns. Other particle kinds contribute no
            // element columns here.
            if (complexType.Particle is XmlSchemaSequence sequence)
            {
                var cols = ParseSequence(sequence, parentName);
                dataColumns = dataColumns.Concat(cols).ToList();
            }
            else if (complexType.ContentModel is XmlSchemaSimpleContent simpleContent)
            {
                var attrs = ParseSimpleContent(simpleContent, parentName);
                dataColumns = dataColumns.Concat(attrs).ToList();
            }

            // The type's own attributes are always added after its content columns.
            var attributes = ParseAttributes(complexType.Attributes, parentName);
            return dataColumns.Concat(attributes);
        }

        //simple type restriction -> DataColumn
        private IEnumerable<DataColumn> ParseSimpleTypeRestriction(XmlSchemaSimpleTypeRestriction restriction, string parentName)
        {
            var dataColumns = new List<DataColumn>();

            foreach (var item in restriction.Facets)
            {
                if (item is XmlSchemaElement element)
                {
                    var cols = ParseElement(element, parentName);
                    dataColumns = dataColumns.Concat(cols).ToList();
                }
            }

            return dataColumns;
        }

        //simple type -> DataColumn[]
        private IEnumerable<DataColumn> ParseSimpleType(XmlSchemaSimpleType simpleType, string parentName)
        {
            // The column type is chosen in this order: the compiled datatype's value type, then
            // the base type named by a restriction, then String.
            var dataColumns = new List<DataColumn> { new DataColumn(parentName, simpleType.Datatype?.ValueType ?? (simpleType.Content is XmlSchemaSimpleTypeRestriction baseRestriction ? XmlQualifiedNameToDataType(baseRestriction.BaseTypeName) : typeof(System.String))) };
            if (simpleType.Content is XmlSchemaSimpleTypeRestriction restriction)
            {
                var cols = ParseSimpleTypeRestriction(restriction, parentName);
                dataColumns = dataColumns.Concat(cols).ToList();
            }
            return dataColumns;
        }

        // element -> DataColumn[]
        private IEnumerable<DataColumn> ParseElement(XmlSchemaElement element, string parentName)
        {
            var dataColumns = new List<DataColumn>();

            // An unnamed element, such as a reference to a global element, produces nothing.
            if (!string.IsNullOrEmpty(element.Name))
            {
                var columnName = string.IsNullOrEmpty(parentName) ? element.Name : $"{parentName}{connector}{element.Name}";
                // ElementSchemaType is filled in by compilation. SchemaType, the inline type, is
                // the fallback when compilation did not resolve it. If neither is present, the
                // element adds no column.
                var type = element.ElementSchemaType ?? element.SchemaType;
                if (type is XmlSchemaComplexType complexType)
                {
                    // The element's full column name becomes the prefix for its descendants, so
                    // catalog, book and title give catalog_book_title.
                    var cols = ParseComplexType(complexType, columnName);
                    dataColumns = dataColumns.Concat(cols).ToList();
                }
                else if (type is XmlSchemaSimpleType simpleType)
                {
                    var cols = ParseSimpleType(simpleType, columnName);
                    dataColumns = dataColumns.Concat(cols).ToList();
                }
            }

            return dataColumns;
        }

        public IEnumerable<DataColumn> Parse()
        {
            var dataColumns = new List<DataColumn>();
            var schemaCollection = new XmlSchemaSet();
            foreach (XmlReader reader in _readers)
            {
                XmlSchema schema = XmlSchema.Read(reader, null); 

                schemaCollection.Add(schema);
            }
            try
            {
                // Compilation resolves named types and fills in the post-compilation properties
                // that ParseElement reads first.
                schemaCollection.Compile();
            }
            catch (Exception ex)
            {
                // ignored
            }
            

            XmlSchema schemaResult = null;
            // When the set holds several schemas, only the last one enumerated is flattened.
            foreach (XmlSchema schema in schemaCollection.Schemas())
            {
                schemaResult = schema;
            }

            // Each global element declaration is a root and starts with an empty prefix, so its
            // column name is just its own name.
            foreach (var root in schemaResult.Elements.Values)
            {
                if (root is XmlSchemaElement element)
                {
                    var cols = ParseElement(element, "");
                    dataColumns = dataColumns.Concat(cols).ToList();
                }
            }

            return dataColumns;
        }

        /// <summary>
        /// Convenience entry point that builds a parser for the given readers and runs Parse once.
        /// </summary>
        public static IEnumerable<DataColumn> Parse(IEnumerable<XmlReader> xsdReaders)
        {
            var parser = new XsdParser(xsdReaders);
            return parser.Parse();
        }
    }
}
