/*
 * Maps a column data type name to the writer that encodes its values, handing out one shared
 * instance per type. The writers keep no fields, so every caller can share them.
 */
using System.IO;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    internal static class ColumnWriterFactory
    {
        private static readonly IColumnWriter _booleanWriter = new BooleanWriter();
        private static readonly IColumnWriter _dateWriter = new DateWriter();
        private static readonly IColumnWriter _dateTimeWriter = new DateTimeWriter();
        private static readonly IColumnWriter _doubleWriter = new DoubleWriter();
        private static readonly IColumnWriter _textWriter = new TextWriter();
        public static IColumnWriter Create(string dataType)
        {
            // Matching is exact and case-sensitive, so "boolean" or "Text" fall to the default
            // branch; a null name also goes there and produces the message " is not supported.".
            switch (dataType)
            {
                case "Boolean":
                    return _booleanWriter;
                case "Date":
                    return _dateWriter;
                case "DateTime":
                    return _dateTimeWriter;
                case "Number":
                    return _doubleWriter;
                case "String":
                    return _textWriter;
                default:
                    throw new System.NotSupportedException(dataType + " is not supported.");
            }
        }
    } 
}
