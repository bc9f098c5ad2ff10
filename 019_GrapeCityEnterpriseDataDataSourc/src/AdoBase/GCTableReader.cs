/*
 * Forward-only data reader over an in-memory DataTable. It walks the rows with one enumerator that
 * Read advances, and serves every field access from the row that enumerator currently points at.
 * Column metadata comes from the table itself, and there is a single result set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.Cache;
using GrapeCity.Enterprise.Data.DataSource.Common.Reader;

namespace GrapeCity.Enterprise.Data.DataSource.Common.AdoBase
{
    public abstract class GCTableReader : GCReaderBase
    {
        private DataTable _dataTable;

        private IEnumerator  _iterator;

        public GCTableReader(DataTable dataTable)
        {
            _dataTable = dataTable;
            // The enumerator starts before the first row, so Read must be called before any field
            // access.
            _iterator=  dataTable.Rows.GetEnumerator();
        }

        private DataRow _currentRow
        {
            get
            {
                return this._iterator.Current as DataRow;
            }
        }

        public override object this[int ordinal]
        {
            get
            {
                return _currentRow[ordinal];
            }
        }

        public override object this[string name]
        {
            get
            {
                return _currentRow[name];
            }
        }

        public override int FieldCount
        {
            get
            {
                return _dataTable.Columns.Count;
            }
        }

        public override int Depth
        {
            get
            {
                return 0;
            }
        }

        public override bool HasRows
        {
            get
            {
                // Depends only on the table, not on how far Read has advanced.
                return _dataTable.Rows.Count>0;
            }
        }

        public override int RecordsAffected
        {
            get
            {
                // Reports the table's row count as the affected records.
                return _dataTable.Rows.Count;
            }
        }

        public override bool IsClosed
        {
            get
            {
                return false;
            }
        }

        public override int GetOrdinal(string name)
        {
            return _dataTable.Columns[name].Ordinal;
        }

        /// <summary>
        /// Returns Caption, which DataColumn makes equal to ColumnName unless a caption was set.
        /// </summary>
        public override string GetName(int ordinal)
        {
            return _dataTable.Columns[ordinal].Caption;
        }
      
        public override bool NextResult()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Creates a new enumerator each time, separate from the one Read moves.
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            return _dataTable.Rows.GetEnumerator();
        }

        public override bool IsDBNull(int ordinal)
        {
            return _currentRow.IsNull(ordinal);
        }

        public override Type GetFieldType(int ordinal)
        {
            return _dataTable.Columns[ordinal].DataType;
        }

        public override bool Read()
        {
            return _iterator.MoveNext();
        }
    }
}
