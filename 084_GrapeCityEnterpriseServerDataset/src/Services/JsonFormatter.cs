/*
 * Writes a query result as a JSON array with one object per row, keyed by column name. FormatAsync
 * first checks each column's type against fixed sets of supported types. By the caller's option it
 * drops an unsupported column, converts its values to strings through FormatterUtils.FormatValue,
 * or fails. It then makes column names unique and writes the rows to a temporary file under the
 * assembly directory. Only the finished file is copied to the output stream, and the file is
 * deleted when its stream closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Dataset.Model;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    internal class JsonFormatter : IResultSetFormatter
    {
        public ResultFormat ResultFormat => ResultFormat.Json;

        public void AddFormatHeader(HttpResponse response)
        {
            response.ContentType = "application/json";
        }

        /// <summary>
        /// These three sets are filled once in the static constructor and afterwards only read by
        /// CanSupportType.
        /// </summary>
        private static readonly HashSet<Type> _supportedPrimitiveTypes;

        private static readonly HashSet<Type> _supportedStructTypes;

        private static readonly HashSet<Type> _supportedOtherTypes;

        static JsonFormatter()
        {
            _supportedPrimitiveTypes = new HashSet<Type>
            {
                typeof(bool),
                typeof(byte),
                typeof(sbyte),
                typeof(char),
                typeof(double),
                typeof(float),
                typeof(int),
                typeof(uint),
                typeof(long),
                typeof(ulong),
                typeof(short),
                typeof(ushort),
            };

            _supportedStructTypes = new HashSet<Type>
            {
                typeof(decimal),
                typeof(BigInteger),
                typeof(DateTime),
                typeof(DateTimeOffset),
                typeof(Guid),
                typeof(TimeSpan),
            };

            _supportedOtherTypes = new HashSet<Type>
            {
                typeof(string),
                typeof(Uri),
                typeof(byte[]),
            };
        }

        public async Task FormatAsync(
            QueryResultModel model,
            Stream stream,
            FormatOptions options,
            CancellationToken cancellationToken)
        {
            // Per-column flags indexed like model.Columns; an unsupported column takes exactly one
            // switch case, so at most one flag is set per column.
            var ignoreColumns = new bool[model.Columns.Length];
            var castColumns = new bool[model.Columns.Length];
            int i = 0;
            foreach (var column in model.Columns)
            {
                if (!CanSupportType(column.DataType))
                {
                    switch (options.UnknownTypeHandle)
                    {
                        case UnknownTypeHandle.Ignore:
                            ignoreColumns[i] = true;
                            break;
                        case UnknownTypeHandle.CastToString:
                            castColumns[i] = true;
                            break;
                        case UnknownTypeHandle.Error:
                        default:
                            throw new JsonFormatterException(
                                $"Type {column.DataType.Name} is not supported in Json");
                    }
                }

                i++;
            }

            // All returns true on an empty array, so a result with no columns at all also fails
            // here.
            if (ignoreColumns.All(p => p))
            {
                throw new JsonFormatterException(
                    "No columns available, it is possible that the result of the query does not contain any columns " +
                    "or the types of all columns are not supported by Json");
            }

            // The whole document is built in a file first, so a failure partway through the rows
            // leaves the output stream without partial JSON.
            var temporary = Path.Combine(FormatterUtils.GetCodeBaseDirectory(), $"JsonFormatTempFiles");
            if (!Directory.Exists(temporary))
            {
                Directory.CreateDirectory(temporary);
            }

            var filePath = Path.Combine(temporary, Guid.NewGuid().ToString());
            // DeleteOnClose removes the file when fileStream is disposed, including when an
            // exception leaves the using block.
            await using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None,
                             4096,
                             FileOptions.DeleteOnClose | FileOptions.SequentialScan | FileOptions.Asynchronous))
            await using (var sw = new StreamWriter(fileStream, Encoding.UTF8))
            await using (var writer = new JsonTextWriter(sw))
            {
                await writer.WriteStartArrayAsync(cancellationToken);
                string[] columnNames = new string[model.Columns.Length];
                // Names are compared ignoring case, and a clash takes the next free suffix: "Id",
                // "id", "ID" become "Id", "id_1", "ID_2", because "ID_1" clashes with "id_1".
                var uniqueNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                for (var index = 0; index < model.Columns.Length; index++)
                {
                    if (ignoreColumns[index])
                    {
                        continue;
                    }

                    var col = model.Columns[index];
                    string col1Name = col.ColumnName;
                    int dupCount = 1;
                    while (!uniqueNames.Add(col1Name))
                    {
                        col1Name = $"{col.ColumnName}_{dupCount++}";
                    }

                    columnNames[index] = col1Name;
                }

                foreach (var row in model.Rows)
                {
                    await writer.WriteStartObjectAsync(cancellationToken);
                    // Values are matched to columns by position, so each row must list its values
                    // in the order of model.Columns.
                    int col = -1;
                    foreach (var value in row)
                    {
                        ++col;
                        if (ignoreColumns[col])
                        {
                            continue;
                        }

                        await writer.WritePropertyNameAsync(columnNames[col], cancellationToken);
                        // Checked before the cast step, so missing values are written as JSON null
                        // and FormatValue's "null" and "DBNull" words never reach the output.
                        if (value == null || value is DBNull)
                        {
                            await writer.WriteNullAsync(cancellationToken);
                        }
                        else
                        {
                            object jsonVal = value;
                            if (castColumns[col])
                            {
                                try
                                {
                                    jsonVal = FormatterUtils.FormatValue(value);
                                }
                                catch (Exception ex)
                                {
                                    throw new JsonFormatterException(
                                        $"Value on the column {columnNames[col]} (index: {col}) cannot be converted to string",
                                        ex);
                                }
                            }

                            await writer.WriteValueAsync(jsonVal, cancellationToken);
                        }
                    }

                    await writer.WriteEndObjectAsync(cancellationToken);
                    // Flushing after each row pushes buffered text into the file as rows are
                    // written, instead of holding it in memory.
                    await writer.FlushAsync(cancellationToken);
                }

                await writer.WriteEndArrayAsync(cancellationToken);
                await writer.FlushAsync(cancellationToken);
                // Both flushes must happen before rewinding; otherwise text still buffered in the
                // writers would be missing from the copy.
                await sw.FlushAsync();
                fileStream.Position = 0;
                await fileStream.CopyToAsync(stream, cancellationToken);
            }
        }

        /// <summary>
        /// For example int? is a value type outside the struct set, so it is unwrapped to int and
        /// checked again, giving true. Enums and primitives outside the list, such as IntPtr, give
        /// false. Among class types only string, Uri and byte[] pass.
        /// </summary>
        private static bool CanSupportType(Type type)
        {
            if (type.IsPrimitive)
            {
                return _supportedPrimitiveTypes.Contains(type);
            }

            if (type.IsValueType && !type.IsPrimitive && !type.IsEnum)
            {
                if (_supportedStructTypes.Contains(type))
                {
                    return true;
                }

                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    var args = Nullable.GetUnderlyingType(type);
                    return CanSupportType(args);
                }
            }
            else if (type.IsClass)
            {
                return _supportedOtherTypes.Contains(type);
            }

            return false;
        }

        /// <summary>
        /// Raised for an unsupported column type under the Error option, for a result with no
        /// usable columns, and for values that fail string conversion.
        /// </summary>
        private class JsonFormatterException : Exception
        {
            public JsonFormatterException(string message, Exception innerException = null)
                : base(message, innerException)
            {
            }
        }
    }
}
