using System.Collections.Generic;
using System.IO;
using GrapeCity.Enterprise.Data.DataSource.MonetDB.Client.Mcl;
using GrapeCity.Enterprise.Data.DataSource.MonetDB.Client.Mcl.IO;
using GrapeCity.Enterprise.Data.DataSource.MonetDB.Client.Mcl.Parser;

namespace GrapeCity.Enterprise.Data.DataSource.MonetDB.Client
{
    /// <summary>
    /// Sends one query and collects the responses the server gives for it, in order.
    /// </summary>
    internal sealed class ResponseList
    {
        private readonly MonetConnection _connection;
        private readonly int _maxrows;
        private readonly List<IResponse> _responses = new List<IResponse>();
        private readonly Dictionary<int, ResultSetResponse> _rsresponses = new Dictionary<int, ResultSetResponse>();
        private int _curResponse = -1;

        public ResponseList(MonetConnection connection, int cachesize, int maxrows, int rstype, int rsconcur)
        {
            _connection = connection;
            CacheSize = cachesize == 0 ? MonetConnection.DEF_FETCHSIZE : cachesize;
            _maxrows = maxrows;
            ResultSetType = rstype;
        }

        internal int CacheSize { get; }

        internal int ResultSetType { get; }

        public IResponse GetNextResponse()
        {
            if (ResultSetType == (int)MonetResultSetType.RESULT_SET_TYPE_FORWARD_ONLY && _curResponse >= 0 && _curResponse < _responses.Count)
            {
                // Forward only: a response once passed is not needed any more.
                _responses[_curResponse]?.Close();
                _responses[_curResponse] = null;
            }
            _curResponse++;
            return _curResponse < _responses.Count ? _responses[_curResponse] : null;
        }

        public void CloseCurrentResponse()
        {
            if (_curResponse >= 0 && _curResponse < _responses.Count)
                _responses[_curResponse]?.Close();
        }

        public void CloseCurOldResponses()
        {
            for (var i = _curResponse; i >= 0; i--)
            {
                if (i < _responses.Count)
                    _responses[i]?.Close();
            }
        }

        public void Close()
        {
            foreach (var response in _responses)
                response?.Close();
        }

        public bool HasUnclosedResponses()
        {
            for (var i = _curResponse; i < _responses.Count; i++)
            {
                if (i >= 0 && _responses[i] is ResultSetResponse rs && !rs.IsClosed)
                    return true;
            }
            return false;
        }

        public void ProcessQuery(string query)
        {
            ExecuteQuery(_connection._queryTemplate, query);
        }

        internal void FetchBlock(int id, int offset, int size)
        {
            ExecuteQuery(_connection._commandTemplate, "export " + id + " " + offset + " " + size);
        }

        internal void SendControlCommand(string command)
        {
            _connection.SendControlCommand(command);
        }

        /// <summary>
        /// Sends the query wrapped in the template and reads the reply up to the prompt. Error lines
        /// "!SQLSTATE!message" end up in one SQLException.
        /// </summary>
        private void ExecuteQuery(string[] template, string query)
        {
            string error = null;
            lock (_connection._mapiLock)
            {
                var reader = _connection._mclReader;
                var writer = _connection._mclWriter;
                if (reader == null || writer == null)
                    throw new SQLException("Connection is closed", "M1M20");
                try
                {
                    reader.WaitForPrompt();
                    var size = _maxrows != 0 ? System.Math.Min(_maxrows, CacheSize) : CacheSize;
                    if (_connection._lang == MonetConnection.LANG_SQL && size != _connection._curReplySize && template != _connection._commandTemplate)
                    {
                        _connection.SendControlCommand("reply_size " + size);
                        _connection._curReplySize = size;
                    }

                    writer.WriteLine((template[0] ?? "") + query + (template[1] ?? ""));

                    var line = reader.ReadLine();
                    var linetype = reader.LineType;
                    while (linetype != BufferedMCLReader.PROMPT)
                    {
                        if (line == null)
                            throw new IOException("Connection to server lost!");
                        switch (linetype)
                        {
                            case BufferedMCLReader.SOHEADER:
                                {
                                    IResponse res = null;
                                    try
                                    {
                                        res = ParseStartOfHeader(line, ref error);
                                    }
                                    catch (MCLParseException e)
                                    {
                                        error = "M0M10!error while parsing start of header: " + e.Message;
                                    }
                                    if (error != null)
                                    {
                                        reader.WaitForPrompt();
                                        linetype = reader.LineType;
                                        break;
                                    }
                                    while (res.WantsMore())
                                    {
                                        var e = res.AddLine(reader.ReadLine(), reader.LineType);
                                        if (e != null)
                                        {
                                            error = "M0M10!" + e;
                                            reader.WaitForPrompt();
                                            break;
                                        }
                                    }
                                    if (error != null)
                                    {
                                        linetype = reader.LineType;
                                        break;
                                    }
                                    // Extra blocks belong to their result set, not to the list.
                                    if (!(res is DataBlockResponse))
                                        _responses.Add(res);
                                    line = reader.ReadLine();
                                    linetype = reader.LineType;
                                }
                                break;
                            case BufferedMCLReader.INFO:
                                _connection.AddWarning(line.Substring(1), "01000");
                                line = reader.ReadLine();
                                linetype = reader.LineType;
                                break;
                            default:
                                {
                                    if (linetype != BufferedMCLReader.ERROR)
                                        line = "!M0M10!protocol violation, unexpected line: " + line;
                                    var rest = reader.WaitForPrompt();
                                    linetype = reader.LineType;
                                    error = rest != null ? line.Substring(1) + "\n" + rest : line.Substring(1);
                                }
                                break;
                        }
                    }
                }
                catch (IOException e)
                {
                    _connection.Close();
                    throw new SQLNonTransientConnectionException(e.Message, "08000");
                }
            }

            if (error != null)
            {
                // Only the first error becomes the exception; the others follow in its message.
                var errors = error.Split('\n');
                var first = errors[0];
                var message = first.Length >= 6 ? first.Substring(6) : first;
                for (var i = 1; i < errors.Length; i++)
                    message += "\n" + (errors[i].Length >= 6 ? errors[i].Substring(6) : errors[i]);
                if (first.Length >= 6)
                    throw new SQLException(message, first.Substring(0, 5));
                throw new SQLNonTransientConnectionException(message, "08000");
            }
        }

        private IResponse ParseStartOfHeader(string line, ref string error)
        {
            var sohp = _connection._sohp;
            switch (sohp.Parse(line))
            {
                case StartOfHeaderParser.Q_TABLE:
                case StartOfHeaderParser.Q_PREPARE:
                    {
                        var id = sohp.GetNextAsInt();
                        var tuplecount = sohp.GetNextAsInt();
                        var columncount = sohp.GetNextAsInt();
                        var rowcount = sohp.GetNextAsInt();
                        if (_maxrows != 0 && tuplecount > _maxrows)
                            tuplecount = _maxrows;
                        var res = new ResultSetResponse(id, tuplecount, columncount, rowcount, this);
                        if (rowcount < tuplecount)
                            _rsresponses[id] = res;
                        return res;
                    }
                case StartOfHeaderParser.Q_UPDATE:
                    return new UpdateResponse(sohp.GetNextAsLong(), sohp.GetNextAsString());
                case StartOfHeaderParser.Q_SCHEMA:
                    return new SchemaResponse();
                case StartOfHeaderParser.Q_TRANS:
                    {
                        var ac = sohp.GetNextAsString() == "t";
                        if (_connection._autoCommit && ac)
                            _connection.AddWarning("Server enabled auto commit mode while local state already was auto commit.", "01M11");
                        _connection._autoCommit = ac;
                        return new AutoCommitResponse(ac);
                    }
                case StartOfHeaderParser.Q_BLOCK:
                    {
                        var id = sohp.GetNextAsInt();
                        sohp.GetNextAsInt(); // columncount
                        var rowcount = sohp.GetNextAsInt();
                        var offset = sohp.GetNextAsInt();
                        if (!_rsresponses.TryGetValue(id, out var rs))
                        {
                            error = "M0M12!no ResultSetResponse with id " + id + " found";
                            return null;
                        }
                        var block = new DataBlockResponse(rowcount, rs.IsForwardOnly);
                        rs.AddDataBlockResponse(offset, block);
                        return block;
                    }
                default:
                    throw new MCLParseException("Q_PARSE header not allowed here: " + line);
            }
        }
    }
}
