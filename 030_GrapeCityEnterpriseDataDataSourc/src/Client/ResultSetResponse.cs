using GrapeCity.Enterprise.Data.DataSource.MonetDB.Client.Mcl.IO;
using GrapeCity.Enterprise.Data.DataSource.MonetDB.Client.Mcl.Parser;

namespace GrapeCity.Enterprise.Data.DataSource.MonetDB.Client
{
    /// <summary>
    /// The response to a query (&amp;1): four header lines (table names, column names, types,
    /// lengths), then the first block of rows. Later blocks are fetched with "export" on demand.
    /// </summary>
    internal sealed class ResultSetResponse : IResponse
    {
        private readonly HeaderLineParser _headerParser = new HeaderLineParser();
        private readonly ResponseList _parent;
        private readonly DataBlockResponse[] _resultBlocks;
        private readonly int _cacheSize;
        private readonly bool[] _isSet = new bool[4];
        private bool _closed;

        public readonly int id;
        public readonly int tuplecount;
        public readonly int columncount;
        public readonly int rowcount;
        public string[] name;
        public string[] type;
        public string[] tableNames;
        public string[] columnLengths;

        public ResultSetResponse(int id, int tuplecount, int columncount, int rowcount, ResponseList parent)
        {
            _parent = parent;
            _cacheSize = parent.CacheSize;
            this.id = id;
            this.tuplecount = tuplecount;
            this.columncount = columncount;
            this.rowcount = rowcount;
            name = new string[columncount];
            type = new string[columncount];
            tableNames = new string[columncount];
            columnLengths = new string[columncount];
            _resultBlocks = new DataBlockResponse[tuplecount / _cacheSize + 1];
            _resultBlocks[0] = new DataBlockResponse(rowcount, IsForwardOnly);
        }

        internal bool IsForwardOnly => _parent.ResultSetType == (int)MonetResultSetType.RESULT_SET_TYPE_FORWARD_ONLY;

        private bool HeadersComplete => _isSet[0] && _isSet[1] && _isSet[2] && _isSet[3];

        public string AddLine(string line, int linetype)
        {
            if (HeadersComplete)
                return _resultBlocks[0].AddLine(line, linetype);
            if (linetype != BufferedMCLReader.HEADER)
                return "header expected, got: " + line;
            switch (_headerParser.Parse(line))
            {
                case HeaderLineParser.NAME: name = _headerParser.Values; _isSet[0] = true; break;
                case HeaderLineParser.TYPE: type = _headerParser.Values; _isSet[1] = true; break;
                case HeaderLineParser.TABLE: tableNames = _headerParser.Values; _isSet[2] = true; break;
                case HeaderLineParser.LENGTH: columnLengths = _headerParser.Values; _isSet[3] = true; break;
            }
            return null;
        }

        public bool WantsMore() => !HeadersComplete || _resultBlocks[0].WantsMore();

        internal void AddDataBlockResponse(int offset, DataBlockResponse block)
        {
            _resultBlocks[offset / _cacheSize] = block;
        }

        /// <summary>
        /// The raw tuple line of a row, fetching its block from the server when it is not here;
        /// null past the end.
        /// </summary>
        public string GetLine(int row)
        {
            if (row < 0 || row >= tuplecount)
                return null;
            var block = row / _cacheSize;
            var blockLine = row % _cacheSize;
            if (_resultBlocks[block] == null)
            {
                // Forward only: blocks before this one are never read again.
                if (IsForwardOnly)
                {
                    for (var i = 0; i < block; i++)
                        _resultBlocks[i] = null;
                }
                _parent.FetchBlock(id, block * _cacheSize, _cacheSize);
                if (_resultBlocks[block] == null)
                    throw new SQLException("block " + block + " of result " + id + " was not sent", "M0M10");
            }
            return _resultBlocks[block].getRow(blockLine);
        }

        public void Close()
        {
            if (_closed)
                return;
            // The server keeps a result it did not send whole until it is told to close it.
            if (id > 0 && tuplecount > rowcount)
            {
                try { _parent.SendControlCommand("close " + id); }
                catch (SQLException) { }
            }
            foreach (var block in _resultBlocks)
                block?.Close();
            _closed = true;
        }

        public bool IsClosed => _closed;
    }
}
