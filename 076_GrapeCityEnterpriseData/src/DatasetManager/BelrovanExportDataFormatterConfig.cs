/*
 * Maps a raw CLR type to a function that converts its values for export and to the type those
 * converted values have. A fixed list of typed entries is built once in the static constructor,
 * each typed function wrapped so null and DBNull become DBNull.Value before the cast to the raw
 * type. Both public lookups go through a dictionary keyed by exact raw type; anything not found,
 * including a null type, falls back to a placeholder formatter reported as string. The object
 * entry instead picks a formatter per value from its runtime type, scanning the same list at call
 * time.
 */
using System;
using System.Net.NetworkInformation;
using System.Numerics;
using System.Collections.Generic;
using System.Linq;


namespace GrapeCity.Enterprise.Data.DatasetManager
{
    public class BelrovanExportDataFormatterConfig : IFormatterConfig
    {
        /// <summary>
        /// Built only through Create, so every stored formatter carries the same null handling.
        /// </summary>
        private class FormatterEntry
        {
            public Type RawType { get; private set; }

            public Type ConvertedType { get; private set; }

            public Func<object, object> DataFormatter { get; private set; }

            /// <summary>
            /// The wrapper unboxes with a plain cast, so a boxed value type must be exactly TRaw: a
            /// boxed int given to the long entry throws InvalidCastException rather than
            /// converting.
            /// </summary>
            public static FormatterEntry Create<TRaw, TConverted>(Func<TRaw, TConverted> dataFormatter)
            {
                Func<object, object> formatter = (o) =>
                {
                    if (o == null || o == DBNull.Value)
                    {
                        return DBNull.Value;
                    }
                    else
                    {
                        return dataFormatter((TRaw)o);
                    }
                };
                return new FormatterEntry(typeof(TRaw), typeof(TConverted), formatter);
            }

            private FormatterEntry(Type rawType, Type convertedType, Func<object, object> dataFormatter)
            {
                RawType = rawType;
                ConvertedType = convertedType;
                DataFormatter = dataFormatter;
            }
        }

        /// <summary>
        /// Turns any non-null value into the fixed placeholder text; it backs types with no entry
        /// and values whose runtime type has no entry.
        /// </summary>
        private static readonly FormatterEntry _objectFormatterEntry = FormatterEntry.Create<object, string>((o) => "[ Raw Data ]");

        private static Type _defaultConvertedType = typeof(string);

        private static List<FormatterEntry> _formatters;

        private static Dictionary<Type, FormatterEntry> _formatterDict;

        /// <summary>
        /// ToDictionary at the end keys on RawType, so each raw type may be listed once; a second
        /// entry for the same type would make the type initializer throw.
        /// </summary>
        static BelrovanExportDataFormatterConfig()
        {
            _formatters = new List<FormatterEntry>();
            //string
            _formatters.Add(FormatterEntry.Create<string, string>(s => s));
            //bool
            _formatters.Add(FormatterEntry.Create<bool, bool>(b => b));
            //sbyte
            _formatters.Add(FormatterEntry.Create<sbyte, sbyte>(sb => sb));
            //byte
            _formatters.Add(FormatterEntry.Create<byte, byte>(bt => bt));
            //char
            _formatters.Add(FormatterEntry.Create<char, string>(ch => ch.ToString()));
            //short
            _formatters.Add(FormatterEntry.Create<short, short>(sh => sh));
            //ushort
            _formatters.Add(FormatterEntry.Create<ushort, ushort>(us => us));
            //int
            _formatters.Add(FormatterEntry.Create<int, int>(i => i));
            //uint
            _formatters.Add(FormatterEntry.Create<uint, uint>(ui => ui));
            //long
            _formatters.Add(FormatterEntry.Create<long, long>(lng => lng));
            //ulong
            _formatters.Add(FormatterEntry.Create<ulong, ulong>(ul => ul));
            //decimal
            _formatters.Add(FormatterEntry.Create<decimal, decimal>(d => d));
            //float
            _formatters.Add(FormatterEntry.Create<float, float>(f => f));
            //double
            _formatters.Add(FormatterEntry.Create<double, double>(dbl => dbl));
            //DateTime
            _formatters.Add(FormatterEntry.Create<DateTime, string>(dt => dt.ToString()));
            //TimeSpan
            _formatters.Add(FormatterEntry.Create<TimeSpan, string>(ts => ts.ToString()));
            //DateTimeOffset
            _formatters.Add(FormatterEntry.Create<DateTimeOffset, DateTimeOffset>(dto => dto));
            //Guid
            _formatters.Add(FormatterEntry.Create<Guid, string>(guid => guid.ToString()));
            //byte[]
            _formatters.Add(FormatterEntry.Create<byte[], string>((o) => "[ Binary Data ]"));
            //string[]
            _formatters.Add(FormatterEntry.Create<string[], string>((o) => "[ Raw Data ]"));
            //char[]
            _formatters.Add(FormatterEntry.Create<char[], string>(cha => new string(cha)));
            //BigInteger
            _formatters.Add(FormatterEntry.Create<BigInteger, BigInteger>((bi => bi)));
            //PhysicalAddress
            _formatters.Add(FormatterEntry.Create<PhysicalAddress, PhysicalAddress>(address => address));
            //default
            _formatters.Add(
                FormatterEntry.Create<object, object>(
                    (o) =>
                    {
                        // The lambda reads _formatters when it runs, after the list is complete,
                        // so it sees every entry. Example: a boxed Guid matches the Guid entry and
                        // becomes its string form; a boxed Uri matches none and gets the
                        // placeholder.
                        var type = o.GetType();
                        // A value whose runtime type is exactly object skips the object entry
                        // itself and falls to the placeholder.
                        var entry = _formatters.Find(entry => entry.RawType == type && type != typeof(object));
                        if (entry != null)
                        {
                            return entry.DataFormatter(o);
                        }
                        else
                        {
                            return _objectFormatterEntry.DataFormatter(o);
                        }
                    }
                )
            );

            _formatterDict = _formatters.ToDictionary(entry => entry.RawType);
        }

        /// <summary>
        /// Matching is by exact type, so a subclass of a listed type is not found. Only
        /// typeof(object) reaches the per-value dispatching entry; a null or unlisted type such as
        /// typeof(Uri) gets the placeholder formatter.
        /// </summary>
        public Func<object, object> GetDataFormatter(Type rawDataType)
        {
            FormatterEntry entry;
            return rawDataType != null && _formatterDict.TryGetValue(rawDataType, out entry)
                ? entry.DataFormatter
                : _objectFormatterEntry.DataFormatter;
        }

        /// <summary>
        /// Uses the same lookup as GetDataFormatter so the reported type matches what the formatter
        /// returns: char gives string, int gives int, object gives object, and an unlisted or null
        /// type gives string.
        /// </summary>
        public Type ConvertType(Type rawDataType)
        {
            FormatterEntry entry;
            return rawDataType != null && _formatterDict.TryGetValue(rawDataType, out entry)
                ? entry.ConvertedType
                : _defaultConvertedType;
        }
    }
}
