/*
 * Keeps a list of Column wrappers in step with a table's DataColumnCollection. Building it wraps
 * every existing DataColumn. Each insert, remove, replace or clear changes the
 * DataColumnCollection first and then the wrapper list, setting or clearing each Column's Table
 * back-reference along the way. Lookups work either by the exact DataColumn instance or by any of
 * a column's three names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections.ObjectModel;

namespace GrapeCity.DataModel.RelationalProvider.Definition
{
    public sealed class ColumnCollection : Collection<Column>
    {
        private readonly Table _table;
        private readonly DataColumnCollection _dataColumnCollection;

        internal ColumnCollection(Table table, DataColumnCollection dataColumnCollection)
        {
            if (table == null) throw new ArgumentNullException("table");
            if (dataColumnCollection == null) throw new ArgumentNullException("dataColumnCollection");

            _table = table;
            _dataColumnCollection = dataColumnCollection;
            // Columns are wrapped in the data collection's order, and Column.Create throws for a
            // DataColumn whose stored column type is not valid.
            foreach (DataColumn dataColumn in dataColumnCollection)
            {
                Column column = Column.Create(dataColumn);
                Items.Add(column);
                column.Table = _table;
            }
        }

        /// <inheritdoc />
        protected override void ClearItems()
        {
            foreach (Column column in Items)
                column.Table = null;
            _dataColumnCollection.Clear();
            base.ClearItems();
        }

        /// <inheritdoc />
        protected override void InsertItem(int index, Column item)
        {
            // Adding to the data collection first means a failure there, such as a duplicate name,
            // leaves the wrapper list unchanged. The DataColumn is appended at the end of the data
            // collection whatever index is.
            _dataColumnCollection.Add(item.DataColumn);
            base.InsertItem(index, item);
            item.Table = _table;
        }

        /// <inheritdoc />
        protected override void RemoveItem(int index)
        {
            Column column = Items[index];
            column.Table = null;
            _dataColumnCollection.Remove(column.DataColumn);
            base.RemoveItem(index);
        }

        /// <inheritdoc />
        protected override void SetItem(int index, Column item)
        {
            Column column = Items[index];
            column.Table = null;
            // The old DataColumn is removed before the new one is added, so the replacement may
            // reuse the old name. The new DataColumn goes to the end of the data collection.
            _dataColumnCollection.Remove(column.DataColumn);

            _dataColumnCollection.Add(item.DataColumn);
            base.SetItem(index, item);
            item.Table = _table;
        }

        internal Column Find(DataColumn dataColumn)
        {
            foreach (Column column in Items)
            {
                // Matches by reference, so a different DataColumn with an equal name is not found.
                if (ReferenceEquals(dataColumn, column.DataColumn))
                    return column;
            }
            return null;
        }

        /// <summary>
        /// Finds a column
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Column Find(string name)
        {
            foreach (Column column in this)
            {
                // The first column whose ElementName, DbColumnName or FriendlyName equals name
                // exactly, with case counting, is returned. Null is returned when none match.
                if (name == column.ElementName ||
                    name == column.DbColumnName ||
                    name == column.FriendlyName)
                    return column;
            }
            return null;
        }
    }
}
