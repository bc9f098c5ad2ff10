/*
 * Exposes the rows of a table context as a forward-only data reader, and describes table-valued
 * functions together with the parameter contexts they use. TableContextReader flattens the table's
 * columns once at construction and builds a case-insensitive map from name to ordinal. On each
 * Read it turns the next row into an object array through the supplied row reader, and every value
 * accessor reads from that array. TableValuedFunctionDef holds two callbacks: one works out the
 * returned columns from an uncompiled parameter context, and the other builds an implementation
 * from a compiled context. The compiled context adds compiled parameter and argument functions to
 * the explicit schema and the raw expressions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Reader;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    internal class TableContextReader<TTableContext, TRow, TColumn> : GCReaderBase
        where TTableContext : TableContext, IBaseTable<TRow, TColumn>
    {
        /// <summary>
        /// Ignores case under the invariant culture, and when flattened columns share a name the
        /// first ordinal is kept, so with columns "Id" and "id" a lookup of "ID" yields 0.
        /// </summary>
        private Dictionary<string, int> _columnToIndexDict = null;
        private string[] _indexToColumnArray = null;
        private IEnumerator<TRow> _iterator;
        private ColumnInfo[] _columns;
        private IEnumerable<TRow> _rows;
        private Func<TRow, object[]> _rowReader;
        /// <summary>
        /// Null before the first Read and after Read returns false, so the value accessors only
        /// work between a successful Read and the next call.
        /// </summary>
        private object[] _current;

        public TableContextReader(TTableContext table, Func<TRow, object[]> rowReader)
        {
            _rowReader = rowReader;
            _rows = table.Rows;
            _columns = table.GetFlattenColumns();
            _columnToIndexDict = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);
            for (int i = 0; i < _columns.Length; i++)
            {
                var columnInfo = _columns[i];
                if (!_columnToIndexDict.ContainsKey(columnInfo.ColumnName))
                {
                    _columnToIndexDict[columnInfo.ColumnName] = i;
                }
            }

            _indexToColumnArray = _columns.Select(c => c.ColumnName).ToArray();
            // The enumerator is taken once here, so the reader can pass over the rows only a
            // single time.
            _iterator = _rows.GetEnumerator();
        }

        public override object GetValue(int ordinal)
        {
            return this[ordinal];
        }

        public override int GetValues(object[] values)
        {
            // The target array must hold at least FieldCount elements, or Array.Copy throws.
            Array.Copy(_current, values, _current.Length);
            return _columns.Length;
        }

        public override object this[int ordinal] => _current[ordinal];

        /// <summary>
        /// An unknown name throws KeyNotFoundException from the dictionary rather than returning
        /// null.
        /// </summary>
        public override object this[string name] => _current[_columnToIndexDict[name]];

        public override int Depth => 0;

        public override int FieldCount => _columns.Length;

        /// <summary>
        /// Any() starts its own enumeration of the rows, apart from the reader's position.
        /// </summary>
        public override bool HasRows => _rows != null ? _rows.Any() : false;

        public override bool IsClosed => false;

        public override int RecordsAffected => 0;

        /// <summary>
        /// Returns a fresh enumerator over the raw rows rather than the converted values, and does
        /// not move the reader.
        /// </summary>
        public override System.Collections.IEnumerator GetEnumerator()
        {
            return _rows.GetEnumerator();
        }

        public override System.Type GetFieldType(int ordinal)
        {
            return _columns[ordinal].DataType;
        }

        public override string GetName(int ordinal)
        {
            return _columns[ordinal].ColumnName;
        }

        public override int GetOrdinal(string name)
        {
            return _columnToIndexDict[name];
        }

        public override bool IsDBNull(int ordinal)
        {
            return FunctionHelper.IsNull(_current[ordinal]);
        }

        public override bool NextResult()
        {
            return false;
        }

        public override bool Read()
        {
            bool hasNext = _iterator.MoveNext();
            // The row reader must return values in flattened-column order, because ordinals from
            // GetOrdinal and GetName index this array.
            _current = hasNext ? _rowReader(_iterator.Current) : null;
            return hasNext;
        }
    }

    internal class TableValuedFunctionDef : FunctionDef
    {
        public Func<TableValuedFunctionParameterContext, ColumnInfo[]> FuncDeterminReturnedColumns { get; set; }
        public ExplicitSchemaRequirement ExplicitSchemaRequirement { get; set; }
        public Func<TableValuedFunctionCompiledParameterContext, Func<object, object>> Implement { get; set; }
        /// <summary>
        /// Hides the base property with the same type, and the constructor sets the base one as
        /// well, so code typed as FunctionDef also sees IEnumerable&lt;object&gt;.
        /// </summary>
        public new Type ResultValueType { get; } = typeof(IEnumerable<object>);

        public TableValuedFunctionDef()
        {
            base.ResultValueType = typeof(IEnumerable<object>);
        }
    }

    internal class TableValuedFunctionCompiledParameterContext : TableValuedFunctionParameterContext
    {
        public IReadOnlyList<(Func<object, object> func, bool dependsOnColumns)> CompiledParameterFuncs { get; }
        public IReadOnlyList<CompiledFunc> CompiledArgumentFuncs { get; }
        public TableValuedFunctionCompiledParameterContext(
            IReadOnlyList<WithColumnDef> explicitSchema,
            IReadOnlyList<IExpression> uncompiledParameterExpressions,
            IReadOnlyList<(Func<object, object> func, bool dependsOnColumns)> compiledParameterFuncs,
            IReadOnlyList<CompiledFunc> compiledArgumentFuncs) : base(explicitSchema, uncompiledParameterExpressions)
        {
            CompiledParameterFuncs = compiledParameterFuncs;
            CompiledArgumentFuncs = compiledArgumentFuncs;
        }
    }

    internal class TableValuedFunctionParameterContext
    {
        public IReadOnlyList<WithColumnDef> ExplicitSchema { get; }
        public IReadOnlyList<IExpression> UncompiledParameterExpressions { get; }
        public TableValuedFunctionParameterContext(
            IReadOnlyList<WithColumnDef> explicitSchema,
            IReadOnlyList<IExpression> uncompiledParameterExpressions)
        {
            ExplicitSchema = explicitSchema;
            UncompiledParameterExpressions = uncompiledParameterExpressions;
        }

    }
}
