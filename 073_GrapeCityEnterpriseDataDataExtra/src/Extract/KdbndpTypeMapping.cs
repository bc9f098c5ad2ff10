/*
 * A fixed table maps CLR types, as reported by a reader's GetFieldType, to Kingbase column types
 * and to delegates that write one boxed value through the binary importer. FindMapping scans the
 * table for an exact type match and throws for any type that is not listed. Every writer except
 * the DBNull one first turns null or DBNull into WriteNull, so nulls never reach a cast. Unsigned
 * types are widened to a larger signed or numeric type before writing, because the signed type of
 * the same width cannot hold their upper range.
 */
using Kdbndp;
using KdbndpTypes;
using System;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Kingbase.Extract
{
    internal class KdbndpTypeMapping
    {
        /// <summary>
        /// Each ClrType appears once, so the first match FindMapping takes is also the only one.
        /// </summary>
        private static readonly KdbndpMap[] _mapping =
        {
            new KdbndpMap
            {
                ClrType = typeof(short),
                DbColumnTypeName = "int2",
                KdbndpDbType = KdbndpDbType.Smallint,
                Writer = (importer, value) =>
                {
                    // Testing both null and DBNull covers a CLR null as well as the reader's null
                    // sentinel; WriteNull fills the field and return skips the cast below.
                    if (value == null || value == DBNull.Value)
                    {
                        importer.WriteNull();
                        return;
                    }
                    // The unboxing cast needs the boxed value to be exactly a short; a boxed int
                    // here throws InvalidCastException rather than converting.
                    importer.Write((short)value, KdbndpDbType.Smallint);
                }
            },
            new KdbndpMap
            {
                ClrType = typeof(ushort),
                DbColumnTypeName= "int4",
                KdbndpDbType=KdbndpDbType.Integer,
                Writer = (importer, value) =>
                {
                    if(value == null || value == DBNull.Value)
                    {
                        importer.WriteNull();
                        return;
                    }
                    // Convert widens rather than unboxes: ushort 65535 becomes int 65535, which
                    // fits int4, while int2 stops at 32767.
                    importer.Write(Convert.ToInt32(value), KdbndpDbType.Integer);
                }
            },
            new KdbndpMap()
            {
                ClrType = typeof(Int32),
                DbColumnTypeName = "int4",
                KdbndpDbType =KdbndpDbType.Integer,
                Writer = (importer, value) =>
                {
                    if(value == null || value == DBNull.Value)
                    {
                        importer.WriteNull();
                        return;
                    }
                    importer.Write((int)value, KdbndpDbType.Integer);
                }
            },
            new KdbndpMap()
            {
                ClrType = typeof(uint),
                DbColumnTypeName = "int8",
                KdbndpDbType = KdbndpDbType.Bigint,
                Writer = (importer,value) =>
                {
                    if(value == null || value == DBNull.Value)
                    {
                        importer.WriteNull();
                        return;
                    }
                    // A uint of 4294967295 is above int4's maximum of 2147483647, so it is widened
                    // to long and written as int8.
                    importer.Write(Convert.ToInt64(value), KdbndpDbType.Bigint);
                }
            },
            new KdbndpMap()
            {
                ClrType = typeof(Int64),
                DbColumnTypeName = "int8",
                KdbndpDbType = KdbndpDbType.Bigint,
                Writer = (importer,value) =>
                {
                    if(value == null || value == DBNull.Value)
                    {
                        importer.WriteNull();
                        return;
                    }
                    importer.Write((long)value, KdbndpDbType.Bigint);
                }
            },
            new KdbndpMap()
            {
                ClrType = typeof(ulong),
                DbColumnTypeName = "numeric",
                KdbndpDbType = KdbndpDbType.Numeric,
                Writer = (importer, value ) =>
                {
                    if(value == null || value == DBNull.Value)
                    {
                        importer.WriteNull();
                        return;
                    }
                    // The ulong maximum, 18446744073709551615, is beyond int8's
                    // 9223372036854775807, so the value goes through decimal into numeric.
                    importer.Write(Convert.ToDecimal(value), KdbndpDbType.Numeric);
                }
            },
            new KdbndpMap()
            {
                ClrType = typeof(Single),
                DbColumnTypeName = "real",
                KdbndpDbType = KdbndpDbType.Double,
                Writer = (importer, value) =>
                {
                    if(value == null || value == DBNull.Value)
                    {
                        importer.WriteNull();
                        return;
                    }
                    importer.Write((float)value, KdbndpDbType.Real);
                }
            },
            new KdbndpMap()
            {
                ClrType = typeof(Decimal),
                DbColumnTypeName = "numeric",
                KdbndpDbType = KdbndpDbType.Numeric,
                Writer = (importer, value) =>
                {
                    if(value == null || value == DBNull.Value)
                    {
                        importer.WriteNull();
                        return;
                    }
                    importer.Write((decimal)value, KdbndpDbType.Numeric);
                }
            },
            new KdbndpMap()
            {
                ClrType = typeof(Double),
                DbColumnTypeName = "float8",
                KdbndpDbType = KdbndpDbType.Double,
                Writer = (importer,value) =>
                {
                    if(value == null || value == DBNull.Value)
                    {
                        importer.WriteNull();
                        return;
                    }
                    importer.Write((double)value, KdbndpDbType.Double);
                }
            },
            new KdbndpMap()
            {
                ClrType = typeof(Char),
                DbColumnTypeName = "text",
                KdbndpDbType=KdbndpDbType.Text,
                Writer = (importer, value) =>
                {
                    if(value == null || value == DBNull.Value)
                    {
                        importer.WriteNull();
                        return;
                    }
                    // A single char is stored as a one-character text value; for example, 'A'
                    // becomes "A".
                    importer.Write(((Char)value).ToString(), KdbndpDbType.Text);
                }
            },
            new KdbndpMap()
            {
                ClrType = typeof(string),
                DbColumnTypeName = "text",
                KdbndpDbType=KdbndpDbType.Text,
                Writer = (importer, value) =>
                {
                    if(value == null || value == DBNull.Value)
                    {
                        importer.WriteNull();
                        return;
                    }
                    importer.Write((string)value, KdbndpDbType.Text);
                }
            },
            new KdbndpMap()
            {
                ClrType = typeof(DateTime),
                DbColumnTypeName = "timestamp",
                KdbndpDbType=KdbndpDbType.Timestamp,
                Writer = (importer, value) =>
                {
                    if(value == null || value == DBNull.Value)
                    {
                        importer.WriteNull();
                        return;
                    }
                    // The DateTime is passed through unchanged; this code does not adjust its Kind
                    // before writing it as a timestamp.
                    importer.Write((DateTime)value, KdbndpDbType.Timestamp);
                }
            },
            new KdbndpMap()
            {
                ClrType = typeof(bool),
                DbColumnTypeName = "boolean",
                KdbndpDbType = KdbndpDbType.Boolean,
                Writer = (importer,value) =>
                {
                    if(value == null || value == DBNull.Value)
                    {
                        importer.WriteNull();
                        return;
                    }
                    importer.Write((bool)value, KdbndpDbType.Boolean);
                }
            },
            new KdbndpMap()
            {
                ClrType = typeof(DBNull),
                DbColumnTypeName = "text",
                KdbndpDbType=KdbndpDbType.Text,
                Writer = (importer,value) =>
                {
                    // A column whose reader type is DBNull has no values, so every row writes null
                    // without inspecting the value.
                    importer.WriteNull();
                }
            }
        };

        /// <summary>
        /// Matching uses Type.Equals, so only exact types resolve: an enum or a subclass does not
        /// match a listed base type and leads to the exception.
        /// </summary>
        public static KdbndpMap FindMapping(Type clrType)
        {
            var mapping = _mapping.Where(m => m.ClrType.Equals(clrType));
            if (mapping.Any()) return mapping.First();
            // This is reached for any type not in the table, for example Guid or byte[]. The
            // message carries the type's short name.
            throw new InvalidCastException($"Type {clrType.Name} is not supported in data extractor.");
        }
    }
}
