/*
 * Inner XML connection that reads a document through the source loader, selects record nodes with
 * an XPath taken from the connection string, and exposes them as one table named DefaultTable.
 * Parsing the connection string stores the XPath and drops the cached iterator. Opening then
 * infers column schemas from the nodes and fills a FileDataTable with the sampled rows. Those
 * schemas back ColumnSchemas, the columns schema collection and XmlCommandImpl, which reads the
 * remaining nodes through Iterator when the sample did not cover them. Commands and schema queries
 * require the open state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Xml.XPath;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.AdoBase.FileDataSource;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Xml.Internal
{
    public sealed class XmlConnectionImpl : FileDataSourceConnection<XmlConnectionImpl>
    {
        private string _xpath;
        /// <summary>
        /// Set only by OpenReadFileDataTable and returned by LoadSchemaDefinitionsObject, so it is
        /// null until the connection has been opened.
        /// </summary>
        private IEnumerable<XmlColumnSchema> _columnScheme;
        /// <summary>
        /// Cached iterator over the nodes the XPath selects. It is reset to null whenever the
        /// connection string is parsed, so the next read reloads the source.
        /// </summary>
        private XPathNodeIterator _iterator;

        public IEnumerable<XmlColumnSchema> ColumnSchemas
        {
            // The as cast yields null when the schema definitions are not a sequence of XML column
            // schemas.
            get => SchemaDefinitions as IEnumerable<XmlColumnSchema>;
            set => SchemaDefinitions = value;
        }

        public XmlConnectionImpl()
        {
        }

        public XmlConnectionImpl(string connectionString) : base(connectionString)
        {
        }

        public override string ConnectionString
        {
            get => base.ConnectionString;
            set
            {
                base.ConnectionString = value;
                // Changing the connection string forces the Closed state, so the connection must
                // be opened again before commands or schema calls.
                this._state = ConnectionState.Closed;
            }
        }

        internal XPathNodeIterator Iterator
        {
            get
            {
                if (this._iterator == null)
                {
                    // The stream is disposed as soon as the iterator is built, so a later reload
                    // goes through the loader again.
                    using (var stream = this.SourceLoader.Load(this.ConnectionString))
                    {
                        this._iterator = XPathHelper.GetNodeIterator(stream, this._xpath);
                    }
                }

                // You must clone the returned XPathNodeIterator before you can use it --
                // only one thread at a time may use a given XPathNodeIterator instance. 
                return this._iterator.Clone();
            }
        }

        protected override DbCommand CreateDbCommand()
        {
            if (ConnectionState.Open != this._state)
            {
                throw new GcException(GcErrorCode.CommandWithClosedConnection);
            }

            return new XmlCommandImpl(this, this.SourceDescription, this._xpath);
        }

        protected override DataTable GetTablesSchema(string[] restrictionValues)
        {
            if (ConnectionState.Open != this._state)
            {
                throw new GcException(GcErrorCode.GetSchemaWithClosedConnection);
            }

            // No restriction, or any restriction equal to DefaultTable ignoring case, matches the
            // only table. Any other restriction fails with GetSchemaFailed.
            if (restrictionValues is null || restrictionValues.Length == 0 || restrictionValues.Contains("DefaultTable", StringComparer.OrdinalIgnoreCase))
            {
                DataTable table = new DataTable("Tables");
                table.Columns.Add("TableName");
                table.Rows.Add(new object[] { "DefaultTable" });
                return table;
            }
            else
            {
                throw new GcException(GcErrorCode.GetSchemaFailed).AddInfo("RestrictionValues", restrictionValues);
            }
        }

        protected override DataTable GetColumnsSchema(string[] restrictionValues)
        {
            if (ConnectionState.Open != this._state)
            {
                throw new GcException(GcErrorCode.GetSchemaWithClosedConnection);
            }

            if (restrictionValues is null || restrictionValues.Length == 0 || restrictionValues.Contains("DefaultTable", StringComparer.OrdinalIgnoreCase))
            {
                DataTable table = new DataTable("Columns");
                {
                    table.Columns.Add("ColumnName", typeof(string));
                    table.Columns.Add("DataType", typeof(Type));
                    table.Columns.Add("FieldType", typeof(string));
                    table.Columns.Add("XPath", typeof(string));
                    table.Columns.Add("AllowDBNull", typeof(bool));
                    table.Columns.Add("TableName", typeof(string));

                    foreach (var schema in this.ColumnSchemas)
                    {
                        // Each column schema becomes one row tagged DefaultTable, with its column
                        // type written as the enum member name.
                        table.Rows.Add(
                            schema.ColumnName, schema.DataType, schema.ColumnType.ToString(), schema.XPath, schema.AllowNull, "DefaultTable");
                    }

                    return table;
                }
            }
            else
            {
                throw new GcException(GcErrorCode.GetSchemaFailed).AddInfo("RestrictionValues", restrictionValues);
            }
        }

        protected override object LoadSchemaDefinitionsObject() => _columnScheme;

        /// <summary>
        /// Column schemas defined by the user are kept only where they are XmlColumnSchema
        /// instances.
        /// </summary>
        protected override object LoadUserDefinitionSchema() => base.LoadColumnSchemas().OfType<XmlColumnSchema>();

        protected override ColumnSchema GetColumnSchemaWithSpecificValue(JObject jObject)
        {
            // Only the XML-specific XPath and ColumnType are read here; ColumnType is stored in
            // the JSON as its integer value.
            return new XmlColumnSchema
            {
                XPath = jObject.GetValue(nameof(XmlColumnSchema.XPath)).Value<string>(),
                ColumnType = (XmlColumnType)jObject.GetValue(nameof(XmlColumnSchema.ColumnType)).Value<int>()
            };
        }

        protected override void ParseExtraPropertiesFromConnectionString()
        {
            this._xpath = this.ConnectionStringBuilder.GetItem("XPATH");
            if (string.IsNullOrEmpty(this._xpath))
            {
                // A missing or empty XPATH setting selects the document root, so the iterator
                // yields that single node.
                this._xpath = "/";
            }

            // Dropping the cached iterator makes the next Iterator read load the source again with
            // the new XPath.
            _iterator = null;

            this.Logger?.Debug($"Using parser config: XPATH=[{_xpath}]");
        }

        protected override List<FileDataTable> OpenReadFileDataTable()
        {
            var schemaDiscovery = new XmlSchemaDiscovery(Iterator);

            // The records are keyed by column name, which the row-building loop below relies on.
            var dataSet = schemaDiscovery.GetColumnsSchema(SchemaInferPolicy, out var records);
            _columnScheme = dataSet;
            foreach (XmlColumnSchema column in _columnScheme)
            {
                // Columns inferred as TimeSpan are retyped as string before the table columns are
                // built from these schemas.
                if (column.DataType == typeof(TimeSpan))
                {
                    column.DataType = typeof(string);
                }
            }

            var body = new List<object[]>();
            int count = _columnScheme.Count();
            foreach (var row in records)
            {
                // Values are placed in schema order. A column absent from a record gets null in
                // that slot.
                var rowArray = new object[count];
                int idx = 0;
                foreach (XmlColumnSchema column in _columnScheme)
                {
                    if (row.TryGetValue(column.ColumnName, out object value))
                    {
                        rowArray[idx++] = value;
                    }
                    else
                    {
                        rowArray[idx++] = default;
                    }
                }

                body.Add(rowArray);
            }

            FileDataTable fileDataTable = new FileDataTable();
            fileDataTable.TableName = "DefaultTable";
            fileDataTable.UseDBNullAsDefaultValue = true;
            fileDataTable.Columns = (from c in _columnScheme select (c.ColumnName, c.DataType)).ToArray();
            fileDataTable.ConverterFactory = FileDataTable.ColumnConverterFactory.Default;
            fileDataTable.AppendRowsWithoutTypeInference(body);
            // The table is complete when inference was unlimited or covered every node, that is, a
            // policy of 0 or less or one at least the node count. With a policy of 50 and 200
            // nodes the flag is false, and XmlCommandImpl later extracts the nodes past the rows
            // already loaded.
            fileDataTable.Finished = SchemaInferPolicy <= 0 || SchemaInferPolicy >= Iterator.Count;
            var str1 = fileDataTable.Finished ? "fully" : "partially";
            Logger?.Debug($"Xml file data {str1} loaded. ColumnCount={fileDataTable.Columns.Length}.");

            return new List<FileDataTable> { fileDataTable };
        }
    }
}
