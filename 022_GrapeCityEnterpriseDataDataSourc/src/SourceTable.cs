/*
 * Holds a table name, its column definitions and its rows read from a DbDataReader, and converts
 * them into a BasicTable for the executor. LoadFromReader reads every row at once into a linked
 * list of ValueRowNode, so Rows can be enumerated repeatedly. InitiateFromReader instead makes
 * Rows a lazy iterator over the live reader. That reader must stay open until the rows are
 * consumed, and the rows can only be read through once, which OneTimeLoad marks. Dispose clears
 * Rows and runs the callback the loader supplied.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor
{
    /// <summary>
    /// 源数据表
    /// </summary>
    public class SourceTable : IDisposable
    {
        /// <summary>
        /// The callback supplied by the static loaders. It runs on every call to Dispose.
        /// </summary>
        private Action _dispose;

        /// <summary>
        /// 该表是否只能使用一次
        /// </summary>
        public bool OneTimeLoad { get; private set; }

        /// <summary>
        /// 表名
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// 列定义
        /// </summary>
        public IEnumerable<(string ColumnName, Type DataType)> Columns { get; set; }
        /// <summary>
        /// 数据行
        /// </summary>
        public IEnumerable<object[]> Rows { get; set; }
        
        /// <summary>
        /// 创新当前表操作对象
        /// </summary>
        public TableContext ToTableContext()
        {
            // Each column records TableName as its owner identifier. The columns are copied into
            // an array, but Rows is passed on without being read here.
            return new BasicTable(TableName,
                Columns.Select(c =>
                    new ColumnInfo()
                    {
                        ColumnName = c.ColumnName,
                        OwnerTableIdentifier = TableName,
                        DataType = c.DataType
                    }).ToArray(), Rows);
        }

        /// <summary>
        /// new 一个SourceTable
        /// </summary>
        /// <param name="oneTimeLoad">该表是否只能使用一次</param>
        public SourceTable(bool oneTimeLoad = false) => OneTimeLoad = oneTimeLoad;

        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="newTableName"></param>
        /// <param name="dispose"></param>
        /// <returns></returns>
        public static SourceTable LoadFromReader(DbDataReader reader, string newTableName, Action dispose)
        {
            // Eager mode reads all rows before returning, so the reader is no longer needed to
            // enumerate Rows.
            SourceTable sourceTable = LoadFromReaderImpl(reader, newTableName, false);
            sourceTable._dispose = dispose;
            // False because the buffered rows can be enumerated again and again.
            sourceTable.OneTimeLoad = false;

            return sourceTable;
        }
        
        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="newTableName"></param>
        /// <param name="dispose"></param>
        /// <returns></returns>
        public static SourceTable InitiateFromReader(DbDataReader reader, string newTableName, Action dispose)
        {
            // Lazy mode reads no rows here. Each enumeration of Rows calls reader.Read itself.
            SourceTable sourceTable = LoadFromReaderImpl(reader, newTableName, true);
            sourceTable._dispose = dispose;
            // True because Rows wraps the reader, and a second pass finds the reader already at
            // its end.
            sourceTable.OneTimeLoad = true;

            return sourceTable;
        }
        
        private static SourceTable LoadFromReaderImpl(DbDataReader reader, string newTableName, bool lazyLoad)
        {
            // Created with false; both public loaders overwrite OneTimeLoad afterwards.
            SourceTable sourceTable = new SourceTable(false)
            {
                TableName = newTableName
            };

            int fieldCount = reader.FieldCount;
            // Columns are read from the reader's schema right away in both modes, before any row
            // is read.
            sourceTable.Columns = Enumerable.Range(0, fieldCount)
                .Select(i => (reader.GetName(i), reader.GetFieldType(i))).ToList();

            if (lazyLoad)
            {
                sourceTable.Rows = ReadRow();
            }
            else
            {
                ValueRowNode rootNode = ReadRows();
                sourceTable.Rows = GetRows(rootNode);
            }
            
            return sourceTable;

            IEnumerable<object[]> ReadRow()
            {
                while (reader.Read())
                {
                    // A fresh array for each row, so a row the caller keeps is not overwritten by
                    // the next one.
                    object[] rowData = new object[fieldCount];
                    reader.GetValues(rowData);
                    yield return rowData;
                }
            }

            ValueRowNode ReadRows()
            {
                // With no rows the root is null, and GetRows then yields an empty sequence.
                if (!reader.HasRows)
                    return null;
                // rootNode is a sentinel whose Value stays null. With three rows the chain is
                // sentinel→r1→r2→r3, and r1 is returned.
                ValueRowNode rootNode = new ValueRowNode();
                ValueRowNode node = rootNode;
                while (reader.Read())
                {
                    node.Next = new ValueRowNode { Value = new object[fieldCount] };
                    reader.GetValues(node.Next.Value);
                    node = node.Next;
                }
                // If HasRows was true but Read returned nothing, node is still the sentinel, so
                // null is returned and the sentinel's null Value is never yielded.
                return node != rootNode ? rootNode.Next : null;
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Rows is cleared before the callback, so the row data is dropped even if the callback
            // throws.
            Rows = null;
            try
            {
                _dispose?.Invoke();
            }
            catch (Exception e)
            {
                // Any callback failure is wrapped in GcException with the original exception as
                // its inner exception.
                throw new GcException(GcErrorCode.GENERAL_ERROR_DB_READER_DISPOSE_FAILED, e);
            }
        }
        
        /// <summary>
        /// Follows Next from the given node, and a null node yields nothing. Each enumeration
        /// starts over at rootNode, which is why buffered rows can be read more than once.
        /// </summary>
        internal static IEnumerable<object[]> GetRows(ValueRowNode rootNode)
        {
            ValueRowNode node = rootNode;
            while (node != null)
            {
                yield return node.Value;
                node = node.Next;
            }
        }
    }

    /// <summary>
    /// One node of a singly linked row list, holding one row per node.
    /// </summary>
    internal class ValueRowNode
    {
        public ValueRowNode Next { get; set; }

        public object[] Value { get; set; }
    }
}
