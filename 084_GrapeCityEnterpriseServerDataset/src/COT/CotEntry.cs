/*
 * Stores the state of one entry under a required, indexed CotKey: its operation, row count,
 * timestamps, row version and last error. Column text and error text sit in private mapped fields
 * in two forms, a string and a UTF-8 byte array. The getters prefer the bytes. The setters write
 * only the bytes and clear the string. Clone copies every field, and the copy shares the same byte
 * arrays.
 */
using System.Text;
using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace Grapecity.Enterprise.Server.Dataset.COT
{
    public class CotEntry : ICloneable
    {
        [Required, Index(true)]
        public string CotKey { get; set; }

        public string PreviousIUCriteria { get; set; }

        public long RowCount { get; set; }

        public CotOperation Operation { get; set; }

        public DateTimeOffset CotCreatedAt { get; set; }

        public DateTimeOffset LastUpdated { get; set; }

        public long RowVersion { get; set; }

        public int LastErrorCode { get; set; }

        [Mapped]
        private string LastErrorData;

        [Mapped]
        private byte[]? LastErrorDataBytes;

        [Mapped]
        private string Columns;

        [Mapped]
        private byte[]? ColumnsBytes;

        public long? NodeId { get; set; }

        public bool CanAppend { get; set; }

        public bool? HasSortColumns { get; set; }

        public string? GetColumns()
        {
            // An empty byte array counts as absent and falls back to the string field.
            return (ColumnsBytes != null && ColumnsBytes.Length > 0) ? Encoding.UTF8.GetString(ColumnsBytes) : Columns;
        }

        public void SetColumns(string? columnJson)
        {
            // Both null and "" store null bytes, and the next line clears the string, so
            // SetColumns("") makes GetColumns return null rather than "".
            ColumnsBytes = string.IsNullOrEmpty(columnJson) ? null : Encoding.UTF8.GetBytes(columnJson);
            // Clearing the string means an older string value cannot come back through the
            // fallback in GetColumns.
            Columns = null;
        }

        public string? GetLastErrorData()
        {
            return (LastErrorDataBytes != null && LastErrorDataBytes.Length > 0) ? Encoding.UTF8.GetString(LastErrorDataBytes) : LastErrorData;
        }

        public void SetLastErrorData(string? lastErrorData)
        {
            // This works the same way as SetColumns: an empty input leaves both forms null.
            LastErrorDataBytes = string.IsNullOrEmpty(lastErrorData) ? null : Encoding.UTF8.GetBytes(lastErrorData);
            LastErrorData = null;
        }

        public object Clone()
        {
            return new CotEntry
            {
                CotKey = CotKey, PreviousIUCriteria = PreviousIUCriteria, RowCount = RowCount, Operation = Operation, CotCreatedAt = CotCreatedAt,
                LastUpdated = LastUpdated, RowVersion = RowVersion, LastErrorCode = LastErrorCode, LastErrorData = LastErrorData, LastErrorDataBytes = LastErrorDataBytes, Columns = Columns, ColumnsBytes = ColumnsBytes,
                CanAppend = CanAppend, HasSortColumns = HasSortColumns, NodeId = NodeId
            };
        }
    }
}
