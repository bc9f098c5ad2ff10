/*
 * Serializes a query result's columns and rows into the Arrow IPC file format and writes it to an
 * output stream. FormatAsync asks the nested factory for a schema and then writes the record
 * batches the factory yields, each holding up to a fixed number of rows, followed by the file end.
 * When the target stream cannot seek, the output is staged in a temporary file that is deleted on
 * close and copied to the target afterwards. The factory maps each column's CLR type to an Arrow
 * type and a per-column writer, and it records which columns are skipped. CreateSchema must run
 * before CreateRecordBatch, because batching relies on the schema, writers and skip flags that
 * CreateSchema sets. Writers wrap Arrow array builders, turn null and DBNull into Arrow nulls,
 * reject values of the wrong type, and are cleared after each batch.
 */
namespace Grapecity.Enterprise.Server.Dataset.Services {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Apache.Arrow;
    using Apache.Arrow.Ipc;
    using Apache.Arrow.Memory;
    using Apache.Arrow.Types;
    using Grapecity.Enterprise.Server.Dataset.Model;
    using Microsoft.AspNetCore.Http;

    /// <summary>
    /// Arrow format output.<br/>
    /// More information on arrow formats can be found on the official website https://arrow.apache.org.
    /// </summary>
    internal class ArrowFormatter : IResultSetFormatter {
        public ResultFormat ResultFormat => ResultFormat.Arrow;

        public void AddFormatHeader(HttpResponse response) {
            response.ContentType = "application/octet-stream";
        }

        /// <summary>
        /// Writes the whole result in one pass: the schema, then each batch as the factory yields
        /// it, then the end of the file. Cancellation is checked before the writer is created and
        /// before each batch, and the token is also passed to the async writes.
        /// </summary>
        public async Task FormatAsync(QueryResultModel model, Stream stream, FormatOptions options, CancellationToken cancellationToken) {
            Stream workStream = stream;
            bool linkToMemory = false;
            // A non-seekable target is not written directly; the Arrow output is first built in a
            // seekable temporary file and copied over once it is complete.
            if (!stream.CanSeek) {
                // The shared directory sits under the code base directory and is created on first
                // use. Each call gets a GUID file name, so concurrent formats never write to the
                // same file.
                var temporary = Path.Combine(FormatterUtils.GetCodeBaseDirectory(), "ArrowFormatTempFiles");
                if (!Directory.Exists(temporary)) {
                    Directory.CreateDirectory(temporary);
                }

                var filePath = Path.Combine(temporary, Guid.NewGuid().ToString());
                // DeleteOnClose removes the file when it is disposed, so the Dispose in the
                // finally block is also the cleanup. FileShare.None keeps other handles out while
                // the file is in use.
                workStream = new FileStream(filePath,
                    FileMode.Create,
                    FileAccess.ReadWrite,
                    FileShare.None,
                    4096,
                    FileOptions.Asynchronous | FileOptions.DeleteOnClose | FileOptions.SequentialScan);
                // Marks workStream as a temporary file owned by this method, which must copy it
                // out and dispose it. When this stays false, the caller's stream is written
                // directly and is not disposed here.
                linkToMemory = true;
            }

            try {
                // A fresh factory per call, since it keeps per-result state: the schema, the
                // writers and the ignored-column flags.
                var formatter = new ArrowWriterFactory();
                var schema = formatter.CreateSchema(model.Columns, options.UnknownTypeHandle);
                cancellationToken.ThrowIfCancellationRequested();
                // leaveOpen is true, so disposing the writer does not close workStream. Closing it
                // would end the caller's stream, or delete the temporary file before it could be
                // rewound and copied.
                using (var writer = new ArrowFileWriter(workStream, schema, true)) {
                    // Batches are produced lazily, so model.Rows is enumerated while writing. A
                    // row value of the wrong type throws here, after earlier batches have already
                    // been written.
                    foreach (var batch in formatter.CreateRecordBatch(model.Rows)) {
                        cancellationToken.ThrowIfCancellationRequested();
                        await writer.WriteRecordBatchAsync(batch, cancellationToken);
                    }

                    // Writes the file end after the last batch; it must finish before the
                    // temporary copy below is read.
                    await writer.WriteEndAsync(cancellationToken);
                }

                if (linkToMemory) {
                    // Writing left the position at the end of the file; without the rewind,
                    // CopyToAsync would copy nothing.
                    workStream.Position = 0;
                    await workStream.CopyToAsync(stream, cancellationToken);
                }
            }
            finally {
                // Only the temporary file is disposed; the caller keeps ownership of stream.
                if (linkToMemory) {
                    workStream.Dispose();
                }
            }
        }

        /// <summary>
        /// Generic exceptions for arrow format data processing
        /// </summary>
        class ArrowFormatterException : Exception {
            public ArrowFormatterException(string message, Exception innerException = null) : base(message, innerException) { }
        }

        /// <summary>
        /// Arrow data generation factory
        /// </summary>
        class ArrowWriterFactory {
            /// <summary>
            /// One allocator, constructed with an alignment of 64, is shared by every writer's
            /// Build call.
            /// </summary>
            private readonly MemoryAllocator _memoryAllocator;
            /// <summary>
            /// Maximum rows per RecordBatch; it is also the capacity each builder reserves up
            /// front.
            /// </summary>
            private readonly int _recordsPerBatch;
            /// <summary>
            /// Indexed by the column's position in the query result. True means Map gave the column
            /// no Arrow type, so its values are skipped.
            /// </summary>
            private bool[] _ignoreColumns;
            private Schema _schema;
            /// <summary>
            /// Same indexing as _ignoreColumns; entries for ignored columns stay null.
            /// </summary>
            private IArrowWriter<IArrowArray>[] _writers;

            /// <param name="recordsPerBatch">Number of records generated per <see cref="RecordBatch"/></param>
            public ArrowWriterFactory(int? recordsPerBatch = null) {
                _memoryAllocator = new NativeMemoryAllocator(64);
                // Null, zero or negative values fall back to 1000; for example, -5 becomes 1000.
                // FormatAsync passes no value, so it always uses 1000.
                if (recordsPerBatch is > 0) {
                    _recordsPerBatch = recordsPerBatch.Value;
                }
                else {
                    _recordsPerBatch = 1000;
                }
            }

            /// <summary>
            /// Create Arrow's schema based on the column information in the query results
            /// </summary>
            /// <param name="columns">Query result columns</param>
            /// <param name="unknownTypeHandle">Action for processing unrecognized. See <see cref="UnknownTypeHandle"/></param>
            /// <returns>Return the corresponding Arrow schema for the query result columns</returns>
            /// <exception cref="ArrowFormatterException"></exception>
            public Schema CreateSchema(ColumnInfo[] columns, UnknownTypeHandle unknownTypeHandle) {
                _ignoreColumns = new bool[columns.Length];
                _writers = new IArrowWriter<IArrowArray>[columns.Length];
                // Starts at -1 and is incremented at the top of the loop, so it stays aligned with
                // the column even when continue skips the rest.
                var i = -1;
                var builder = new Schema.Builder();
                var existsColumnsName = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var column in columns) {
                    i++;
                    // Returns a null pair when unknown types are ignored, and throws for an
                    // unknown type under the default handling.
                    var (type, writer) = Map(column.ColumnName, column.DataType, unknownTypeHandle);
                    if (type is null || writer is null) {
                        _ignoreColumns[i] = true;
                        continue;
                    }

                    _writers[i] = writer;
                    var columnName = column.ColumnName;
                    var index = 1;
                    // Names are made unique case-insensitively by adding a counter. For example,
                    // "Id", "id" and "ID" become "Id", "id_1" and "ID_2", because "ID_1" collides
                    // with "id_1". Ignored columns do not claim a name.
                    while (!existsColumnsName.Add(columnName)) {
                        columnName = $"{column.ColumnName}_{index++}";
                    }

                    // Every field is nullable because the writers append nulls for null and DBNull
                    // values.
                    builder.Field(new Field(columnName, type, true));
                }

                // All on an empty array is true, so a result with no columns also throws here.
                if (_ignoreColumns.All(p => p)) {
                    throw new ArrowFormatterException("No columns available, it is possible that the result of the query does not contain any columns or the types of all columns are not supported by Arrow");
                }

                _schema = builder.Build();

                return _schema;
            }

            /// <summary>
            /// Save the <paramref name="records"/> as Arrow's <see cref="RecordBatch"/> 
            /// </summary>
            /// <param name="records">Records that query results</param>
            /// <returns>Generate <see cref="RecordBatch"/></returns>
            /// <exception cref="ArrowFormatterException"></exception>
            public IEnumerable<RecordBatch> CreateRecordBatch(IEnumerable<IEnumerable<object>> records) {
                // This is an iterator, so the check runs on the first MoveNext, not when the
                // method is called.
                if (_schema is null) {
                    throw new ArrowFormatterException("The arrow schema corresponding to the query data was not found");
                }

                var count = 0;
                // Writers of mapped columns in column order, matching the field order of the
                // schema built in CreateSchema.
                var available = _ignoreColumns.Select((r, i) => (i, r)).Where(p => !p.Item2).Select(p => _writers[p.Item1]).ToArray();
                foreach (var row in records) {
                    // count is the number of rows in the current batch. A full batch is emitted
                    // only when the next row arrives, so with 2500 rows and 1000 per batch the
                    // batches hold 1000, 1000 and 500 rows. Exactly 1000 rows give a single batch,
                    // emitted after the loop.
                    if (++count > _recordsPerBatch) {
                        yield return new RecordBatch(_schema, available.Select(p => p.Build()), _recordsPerBatch);
                        // The code after yield runs only when the consumer asks for the next
                        // batch, which in FormatAsync is after the previous batch has been
                        // written.
                        foreach (var writer in available) {
                            writer.Clear();
                        }

                        // Reset to 1, not 0, because the current row becomes the first row of the
                        // new batch.
                        count = 1;
                    }

                    var col = 0;

                    // Values are matched to columns by position. Ignored columns still advance
                    // col, so later values reach the correct writer.
                    foreach (var value in row) {
                        if (!_ignoreColumns[col]) {
                            _writers[col].Append(value);
                        }

                        col++;
                    }
                }

                // With no rows, count stays 0 and no batch is produced.
                if (count > 0) {
                    yield return new RecordBatch(_schema, available.Select(p => p.Build()), count);
                    foreach (var writer in available) {
                        writer.Clear();
                    }
                }
            }

            /// <summary>
            /// Matching uses exact Type equality, so types such as int? or any type not listed fall
            /// through to the unknown-type handling. Every builder reserves _recordsPerBatch slots.
            /// </summary>
            private (IArrowType, IArrowWriter<IArrowArray>) Map(string columnName, Type type, UnknownTypeHandle unknownTypeHandle) {
                IArrowType dataType = null;
                IArrowWriter<IArrowArray> writer = null;
                if (type == typeof(bool)) {
                    dataType = BooleanType.Default;
                    writer = CreateGenericWriter(new BooleanArray.Builder().Reserve(_recordsPerBatch), _memoryAllocator);
                }
                else if (type == typeof(sbyte)) {
                    dataType = Int8Type.Default;
                    writer = CreateGenericWriter(new Int8Array.Builder().Reserve(_recordsPerBatch), _memoryAllocator);
                }
                else if (type == typeof(short)) {
                    dataType = Int16Type.Default;
                    writer = CreateGenericWriter(new Int16Array.Builder().Reserve(_recordsPerBatch), _memoryAllocator);
                }
                else if (type == typeof(int)) {
                    dataType = Int32Type.Default;
                    writer = CreateGenericWriter(new Int32Array.Builder().Reserve(_recordsPerBatch), _memoryAllocator);
                }
                else if (type == typeof(long)) {
                    dataType = Int64Type.Default;
                    writer = CreateGenericWriter(new Int64Array.Builder().Reserve(_recordsPerBatch), _memoryAllocator);
                }
                else if (type == typeof(byte)) {
                    dataType = UInt8Type.Default;
                    writer = CreateGenericWriter(new UInt8Array.Builder().Reserve(_recordsPerBatch), _memoryAllocator);
                }
                else if (type == typeof(ushort)) {
                    dataType = UInt16Type.Default;
                    writer = CreateGenericWriter(new UInt16Array.Builder().Reserve(_recordsPerBatch), _memoryAllocator);
                }
                else if (type == typeof(uint)) {
                    dataType = UInt32Type.Default;
                    writer = CreateGenericWriter(new UInt32Array.Builder().Reserve(_recordsPerBatch), _memoryAllocator);
                }
                else if (type == typeof(ulong)) {
                    dataType = UInt64Type.Default;
                    writer = CreateGenericWriter(new UInt64Array.Builder().Reserve(_recordsPerBatch), _memoryAllocator);
                }
                else if (type == typeof(float)) {
                    dataType = FloatType.Default;
                    writer = CreateGenericWriter(new FloatArray.Builder().Reserve(_recordsPerBatch), _memoryAllocator);
                }
                else if (type == typeof(double)) {
                    dataType = DoubleType.Default;
                    writer = CreateGenericWriter(new DoubleArray.Builder().Reserve(_recordsPerBatch), _memoryAllocator);
                }
                else if (type == typeof(decimal)) {
                    // The builder is created from this same Decimal256Type instance, so the array
                    // and the schema field share precision 29 and scale 28. Values are appended
                    // through the builder's decimal overload.
                    dataType = new Decimal256Type(29, 28);
                    writer = CreateGenericWriter<decimal, byte[], Decimal256Array, Decimal256Array.Builder>(new Decimal256Array.Builder((Decimal256Type)dataType).Reserve(_recordsPerBatch), _memoryAllocator, (builder, value) => builder.Append(value));
                }
                else if (type == typeof(DateTime)) {
                    dataType = Date64Type.Default;
                    // The generic writer appends DateTime values through the builder's DateTime
                    // overload, which produces the Date64 value.
                    writer = CreateGenericWriter<DateTime, Date64Array, Date64Array.Builder>(new Date64Array.Builder().Reserve(_recordsPerBatch), _memoryAllocator);
                }
                else if (type == typeof(DateTimeOffset)) {
                    dataType = TimestampType.Default;
                    // Uses the custom writer, which takes explicit append and null callbacks
                    // instead of the builder's typed Append.
                    writer = CreateCustomWriter<DateTimeOffset, TimestampArray, TimestampArray.Builder>(new TimestampArray.Builder().Reserve(_recordsPerBatch), _memoryAllocator, (builder, value) => builder.Append(value), builder => builder.AppendNull());
                }
                else if (type == typeof(byte[])) {
                    dataType = BinaryType.Default;
                    // The builder's element type is byte, so the lambda appends the whole array as
                    // one binary value.
                    writer = CreateGenericWriter<byte[], byte, BinaryArray, BinaryArray.Builder>(new BinaryArray.Builder().Reserve(_recordsPerBatch), _memoryAllocator,
                        (builder, value) => builder.Append(value.AsSpan()));
                }
                else if (type == typeof(string)) {
                    dataType = StringType.Default;
                    writer = CreateGenericWriter<string, byte, StringArray, StringArray.Builder>(new StringArray.Builder().Reserve(_recordsPerBatch), _memoryAllocator,
                        (builder, value) => builder.Append(value));
                }
                else {
                    // Ignore returns a null pair, so CreateSchema skips the column. CastToString
                    // makes it a string column whose non-null values are converted with
                    // FormatterUtils.FormatValue. Any other setting throws while the schema is
                    // being built.
                    switch (unknownTypeHandle) {
                        case UnknownTypeHandle.Ignore:
                            // ignore, Do noting
                            break;
                        case UnknownTypeHandle.CastToString:
                            dataType = StringType.Default;
                            writer = CreateCustomWriter<object, string, StringArray, StringArray.Builder>(new StringArray.Builder().Reserve(_recordsPerBatch), _memoryAllocator,
                                (builder, value) => builder.Append(value), builder => builder.AppendNull(),
                                value => {
                                    // Conversion failures are rewrapped with the column name, so
                                    // the error shows which column failed. They surface while
                                    // batches are written, not while the schema is created.
                                    try {
                                        return FormatterUtils.FormatValue(value, true);
                                    }
                                    catch (Exception e) {
                                        throw new ArrowFormatterException($"Value on the column {columnName} cannot be converted to string", e);
                                    }
                                });
                            break;
                        default:
                            throw new ArrowFormatterException($"Type {type.Name} is not supported in Arrow");
                    }
                }

                return (dataType, writer);
            }

            /// <summary>
            /// The generic overloads take builders typed by element type. The custom overloads take
            /// the untyped builder interface and need an explicit null callback.
            /// </summary>
            private static IArrowWriter<TArray> CreateGenericWriter<T, TArray, TBuilder>(IArrowArrayBuilder<T, TArray, TBuilder> arrowArrayBuilder, MemoryAllocator memoryAllocator)
                where TArray : IArrowArray
                where TBuilder : class, IArrowArrayBuilder<T, TArray, TBuilder> {
                return new GenericArrowWriter<T, TArray, TBuilder>(arrowArrayBuilder, memoryAllocator);
            }

            private static IArrowWriter<TArray> CreateGenericWriter<TActual, T, TArray, TBuilder>(IArrowArrayBuilder<T, TArray, TBuilder> arrowArrayBuilder, MemoryAllocator memoryAllocator,
                Action<TBuilder, TActual> evaluator)
                where TArray : IArrowArray
                where TBuilder : class, IArrowArrayBuilder<T, TArray, TBuilder> {
                // The lambda casts the builder back to TBuilder so the evaluator can call that
                // builder's own Append overloads.
                return new GenericArrowWriter<TActual, T, TArray, TBuilder>(arrowArrayBuilder, memoryAllocator, (builder, value) => evaluator(builder as TBuilder, value));
            }

            private static IArrowWriter<TArray> CreateCustomWriter<TActual, TArray, TBuilder>(IArrowArrayBuilder<TArray, TBuilder> arrowArrayBuilder, MemoryAllocator memoryAllocator,
                Action<TBuilder, TActual> evaluator, Action<TBuilder> nullEvaluator)
                where TArray : IArrowArray
                where TBuilder : class, IArrowArrayBuilder<TArray, TBuilder> {
                // The evaluator and null callback are wrapped so both receive the concrete
                // TBuilder.
                return new CustomArrowWriter<TActual, TArray, TBuilder>
                (arrowArrayBuilder, memoryAllocator, (builder, value) => evaluator(builder as TBuilder, value), builder => nullEvaluator(builder as TBuilder));
            }

            private static IArrowWriter<TArray> CreateCustomWriter<TFrom, TTo, TArray, TBuilder>(IArrowArrayBuilder<TArray, TBuilder> arrowArrayBuilder, MemoryAllocator memoryAllocator,
                Action<TBuilder, TTo> evaluator, Action<TBuilder> nullEvaluator, Func<TFrom, TTo> castTo)
                where TArray : IArrowArray
                where TBuilder : class, IArrowArrayBuilder<TArray, TBuilder> {
                // The castTo step runs before the evaluator, so values are converted from TFrom to
                // TTo first.
                return new CustomArrowWriter<TFrom, TTo, TArray, TBuilder>
                (arrowArrayBuilder, memoryAllocator, (builder, value) => evaluator(builder as TBuilder, value), builder => nullEvaluator(builder as TBuilder), castTo);
            }
        }

        /// <summary>
        /// This non-generic base lets the factory store and call every writer without knowing its
        /// element type.
        /// </summary>
        private interface IArrowWriter {
            void Append(object value);
            void Clear();
        }

        /// <summary>
        /// Because TArray is covariant, a writer of BooleanArray can be stored in an
        /// IArrowWriter&lt;IArrowArray&gt; slot of the factory.
        /// </summary>
        private interface IArrowWriter<out TArray> : IArrowWriter
            where TArray : IArrowArray {
            TArray Build();
        }

        private interface IArrowWriter<T, out TArray> : IArrowWriter<TArray>
            where TArray : IArrowArray {
            void Append(T value);
        }

        /// <summary>
        /// The short form, for when row values already have the builder's element type. It appends
        /// through the builder's own Append(T).
        /// </summary>
        private class GenericArrowWriter<T, TArray, TBuilder> : GenericArrowWriter<T, T, TArray, TBuilder>
            where TArray : IArrowArray
            where TBuilder : IArrowArrayBuilder<T, TArray, TBuilder> {
            public GenericArrowWriter(IArrowArrayBuilder<T, TArray, TBuilder> arrowArrayBuilder, MemoryAllocator memoryAllocator)
                : base(arrowArrayBuilder, memoryAllocator, (builder, value) => builder.Append(value)) { }
        }

        /// <summary>
        /// TActual is the type accepted from row values, T is the builder's element type, and the
        /// evaluator converts between them.
        /// </summary>
        private class GenericArrowWriter<TActual, T, TArray, TBuilder> : IArrowWriter<TActual, TArray>
            where TArray : IArrowArray
            where TBuilder : IArrowArrayBuilder<T, TArray, TBuilder> {
            protected readonly IArrowArrayBuilder<T, TArray, TBuilder> _arrowArrayBuilder;
            protected readonly MemoryAllocator _memoryAllocator;
            private readonly Action<IArrowArrayBuilder<T, TArray, TBuilder>, TActual> _evaluator;

            public GenericArrowWriter(IArrowArrayBuilder<T, TArray, TBuilder> arrowArrayBuilder, MemoryAllocator memoryAllocator,
                Action<IArrowArrayBuilder<T, TArray, TBuilder>, TActual> evaluator) {
                _arrowArrayBuilder = arrowArrayBuilder;
                _memoryAllocator = memoryAllocator;
                _evaluator = evaluator;
            }

            public void AppendRange(IEnumerable<object> values) {
                foreach (var value in values) {
                    Append(value);
                }
            }

            /// <summary>
            /// Nulls become Arrow nulls, values of type TActual go to the evaluator, and anything
            /// else throws. There is no widening: a boxed long reaching an int column throws.
            /// </summary>
            public void Append(object value) {
                if (value is null || value is DBNull) {
                    AppendNull();
                }
                else if (value is TActual actual) {
                    AppendCore(actual);
                }
                else {
                    throw new ArrowFormatterException($"Value {FormatterUtils.FormatValue(value, false)} is not a valid {typeof(T).Name} type");
                }
            }

            /// <summary>
            /// For a value-type TActual the null checks are never true, so every value goes to
            /// AppendCore.
            /// </summary>
            public void Append(TActual value) {
                if (value is null || value is DBNull) {
                    AppendNull();
                }
                else {
                    AppendCore(value);
                }
            }

            private void AppendCore(TActual value) {
                _evaluator(_arrowArrayBuilder, value);
            }

            private void AppendNull() {
                _arrowArrayBuilder.AppendNull();
            }

            public TArray Build() {
                return _arrowArrayBuilder.Build(_memoryAllocator);
            }

            /// <summary>
            /// Clears only a builder that holds values; calling it on an empty builder does
            /// nothing.
            /// </summary>
            public void Clear() {
                if (_arrowArrayBuilder.Length > 0) {
                    _arrowArrayBuilder.Clear();
                }
            }
        }

        /// <summary>
        /// Used when row values need no conversion; the identity cast passes each value straight to
        /// the evaluator.
        /// </summary>
        private class CustomArrowWriter<TActual, TArray, TBuilder> : CustomArrowWriter<TActual, TActual, TArray, TBuilder>
            where TArray : IArrowArray
            where TBuilder : IArrowArrayBuilder<TArray, TBuilder> {
            public CustomArrowWriter(IArrowArrayBuilder<TArray, TBuilder> arrowArrayBuilder, MemoryAllocator memoryAllocator, Action<IArrowArrayBuilder<TArray, TBuilder>, TActual> evaluator,
                Action<IArrowArrayBuilder<TArray, TBuilder>> nullEvaluator)
                : base(arrowArrayBuilder, memoryAllocator, evaluator, nullEvaluator, value => value) { }
        }

        /// <summary>
        /// TFrom is the type accepted from rows, TTo is what the evaluator appends, and castTo
        /// converts between them. For the CastToString writer TFrom is object, so the cast is the
        /// step that can fail.
        /// </summary>
        private class CustomArrowWriter<TFrom, TTo, TArray, TBuilder> : IArrowWriter<TFrom, TArray>
            where TArray : IArrowArray
            where TBuilder : IArrowArrayBuilder<TArray, TBuilder> {
            private readonly IArrowArrayBuilder<TArray, TBuilder> _arrowArrayBuilder;
            private readonly MemoryAllocator _memoryAllocator;
            private readonly Action<IArrowArrayBuilder<TArray, TBuilder>, TTo> _evaluator;
            private readonly Action<IArrowArrayBuilder<TArray, TBuilder>> _nullEvaluator;
            private readonly Func<TFrom, TTo> _castTo;

            public CustomArrowWriter(IArrowArrayBuilder<TArray, TBuilder> arrowArrayBuilder, MemoryAllocator memoryAllocator, Action<IArrowArrayBuilder<TArray, TBuilder>, TTo> evaluator,
                Action<IArrowArrayBuilder<TArray, TBuilder>> nullEvaluator, Func<TFrom, TTo> castTo) {
                _arrowArrayBuilder = arrowArrayBuilder;
                _memoryAllocator = memoryAllocator;
                _evaluator = evaluator;
                _nullEvaluator = nullEvaluator;
                _castTo = castTo;
            }

            public void AppendRange(IEnumerable<object> values) {
                foreach (var value in values) {
                    Append(value);
                }
            }

            /// <summary>
            /// With TFrom as object, every non-null value passes the type test. A DateTimeOffset
            /// writer accepts only DateTimeOffset values.
            /// </summary>
            public void Append(object value) {
                if (value is null || value is DBNull) {
                    AppendNull();
                }
                else if (value is TFrom from) {
                    AppendCore(from);
                }
                else {
                    throw new ArrowFormatterException($"Value {FormatterUtils.FormatValue(value, false)} is not a valid {typeof(TTo).Name} type");
                }
            }

            public void Append(TFrom value) {
                if (value is null || value is DBNull) {
                    AppendNull();
                }
                else {
                    AppendCore(value);
                }
            }

            private void AppendCore(TFrom value) {
                // Exceptions from the cast propagate out of CreateRecordBatch and end the
                // FormatAsync call.
                var castValue = _castTo(value);
                _evaluator(_arrowArrayBuilder, castValue);
            }

            private void AppendNull() {
                // Nulls are added through the supplied callback.
                _nullEvaluator(_arrowArrayBuilder);
            }

            public TArray Build() {
                return _arrowArrayBuilder.Build(_memoryAllocator);
            }

            public void Clear() {
                if (_arrowArrayBuilder.Length > 0) {
                    _arrowArrayBuilder.Clear();
                }
            }
        }
    }
}
