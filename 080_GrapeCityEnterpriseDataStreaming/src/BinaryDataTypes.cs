/*
 * Builds, once, a two-way map between CLR types and the one-byte codes and BinaryDataType values
 * that MapToClrTypeAttribute declares on each BinaryDataType enum field. The static constructor
 * reads every enum name's attribute by reflection and fills both dictionaries before any lookup
 * runs. Type lookups fall back to the object entry, while code lookups have no fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GrapeCity.Enterprise.Data.Streaming
{
    [AttributeUsage(AttributeTargets.Field,
        Inherited = false, AllowMultiple = false)]
    internal sealed class MapToClrTypeAttribute : Attribute
    {
        private readonly Type _clrType;
        private readonly byte _typeCode;
        public MapToClrTypeAttribute(byte typeCode, Type clrType)
        {
            _clrType = clrType;
            _typeCode = typeCode;
        }

        public Type ClrType { get => _clrType; }

        public byte TypeCode { get => _typeCode; }
    }

    internal static class BinaryDataTypes
    {
        private static (BinaryDataType, byte) _default;
        private static Dictionary<Type, (BinaryDataType, byte)> _typeDict;
        private static Dictionary<byte, Type> _reversedDict;

        static BinaryDataTypes()
        {
            var names = Enum.GetNames(typeof(BinaryDataType));
            _typeDict = names.Select(name =>
            {
                var dataType = (BinaryDataType)Enum.Parse(typeof(BinaryDataType), name);
                var attr = typeof(BinaryDataType).GetField(name).GetCustomAttributes(false).OfType<MapToClrTypeAttribute>().SingleOrDefault();
                return (attr.ClrType, dataType, attr.TypeCode);
            }).ToDictionary(t => t.ClrType, t => (t.dataType, t.TypeCode));
            _reversedDict = _typeDict.Select(p => (p.Key, p.Value.Item2)).ToDictionary(p => p.Item2, p => p.Key);
            // Two enum fields sharing a CLR type or a code make ToDictionary throw, and a missing
            // object entry makes this indexer throw, so type initialization fails in either case.
            _default = _typeDict[typeof(object)];
        }

        /// <summary>
        /// An unknown code throws KeyNotFoundException.
        /// </summary>
        public static Type GetClrType(byte typeCode) => _reversedDict[typeCode];

        public static BinaryDataType GetBinaryType(Type clrType) => _typeDict.TryGetValue(clrType, out var t) ? t.Item1 : _default.Item1;

        public static byte GetTypeCode(Type clrType) => _typeDict.TryGetValue(clrType, out var t) ? t.Item2 : _default.Item2;
    }
}
