/*
 * Maps a Json.NET token type to the CLR type used as a discovered column's DataType. Integers
 * become Int64, floats become Double and dates become DateTime, while comment, raw and string
 * tokens all become string.
 */
using System;
using GrapeCity.Enterprise.Data.DataSource.Common;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Json.Internal
{
    class JTokenTypeConverter
    {
        public static Type Convert(JTokenType tokenType)
        {
            switch (tokenType)
            {
                case JTokenType.Array:
                    return typeof(Array);
                case JTokenType.Boolean:
                    return typeof(bool);
                case JTokenType.Bytes:
                    return typeof(Byte[]);
                case JTokenType.Comment:
                case JTokenType.Raw:
                case JTokenType.String:
                    return typeof(string);
                case JTokenType.Uri:
                    return typeof(Uri);
                case JTokenType.Integer:
                    return typeof(Int64);
                case JTokenType.TimeSpan:
                    return typeof(TimeSpan);
                case JTokenType.Date:
                    return typeof(DateTime);
                case JTokenType.Float:
                    return typeof(Double);
                case JTokenType.Guid:
                    return typeof(Guid);
                // Object, Null, Undefined, Property and every other unlisted kind fall back to
                // object; schema discovery later reports columns still typed object as string.
                default:
                    return typeof(System.Object);
            }
        }
    }
}
