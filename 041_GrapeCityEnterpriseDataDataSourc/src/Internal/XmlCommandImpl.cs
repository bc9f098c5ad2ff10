/*
 * Inner XML command that only runs queries: non-query execution throws and Prepare does nothing.
 * When opening the connection left the single DefaultTable partly loaded,
 * GetFullyLoadedFileDataTables reads the remaining XPath nodes. It uses the connection's iterator
 * and column schemas and appends those rows to that same table, marking it finished.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.AdoBase.FileDataSource;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;

namespace GrapeCity.Enterprise.Data.DataSource.Xml.Internal
{
    public class XmlCommandImpl : FileDataSourceCommand<XmlCommandImpl>
    {
        private XmlConnectionImpl _connection;

        private string _sourceDescription;
        private string _xpath;

        public XmlCommandImpl()
        {
        }

        
        public XmlCommandImpl(XmlConnectionImpl connection, string sourceDescription, string xpath)
        {
            
            _connection = connection;

            _sourceDescription = sourceDescription;
            _xpath = xpath;
        }

        protected override DbConnection DbConnection
        {
            get => _connection;
            // Assigning any connection other than an XmlConnectionImpl throws an
            // InvalidCastException.
            set => _connection = (XmlConnectionImpl)value;
        }

        public override void Prepare()
        {
        }

        protected override int ExecuteNonQueryCore()
        {
            throw new GcException(GcErrorCode.CommandExecuteNonQueryNotSupported);
        }

        protected override List<FileDataTable> GetFullyLoadedFileDataTables(List<FileDataTable> fileDataTablesInitByOpen)
        {
            var extractor = new XmlDataExtractor(_connection.ColumnSchemas, _connection.Iterator);
            // The connection's open step returns a list holding exactly one table, so index zero
            // is that table.
            var fileDataTable = fileDataTablesInitByOpen[0];
            // Rows already loaded become the start position. With 20 of 100 nodes read at open,
            // the extractor skips 20 nodes and returns 80 rows.
            var body = extractor.Extract(fileDataTable.Rows.Count);
            fileDataTable.AppendRowsWithoutTypeInference(body);
            fileDataTable.Finished = true;
            return fileDataTablesInitByOpen;
        }
    }
}
