/*
 * Exposes one column of a data reader, passed through unchanged or, when the Text data type is
 * given, as its string form. The type, value and nested-data calls all read the same reader at the
 * same index, so they reflect its current row.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Data
{
    /// <summary>
    /// Maps value types to the expected type in the final query results.
    /// Usually used for CustomData values.
    /// </summary>
    internal class CustomValueMapper : CustomValueProvider
    {
        private readonly IDataReader _reader;
        private readonly int _index;
        /// <summary>
        /// Null when built with the two-argument constructor, which leaves every value as the
        /// reader gives it.
        /// </summary>
        private readonly DataType? _type;

        public CustomValueMapper(IDataReader reader, int index)
        {
            _reader = reader;
            _index = index;
        }

        public CustomValueMapper(IDataReader reader, int index, DataType type)
            : this(reader, index)
        {
            _type = type;
        }

        public override Type GetFieldType()
        {
            if (_type.HasValue && _type.Value == DataType.Text)
                return typeof(string);
            return _reader.GetFieldType(_index);
        }

        public override object GetValue()
        {
            // Null and DBNull both become null, so a Text column never returns DBNull; any other
            // value uses its own ToString.
            if (_type.HasValue && _type.Value == DataType.Text)
            {
                var value = _reader.GetValue(_index);
                return value == null || DBNull.Value.Equals(value)
                    ? null
                    : value.ToString();
            }
            return _reader.GetValue(_index);
        }

        public override IDataReader GetData()
        {
            return _reader.GetData(_index);
        }
    }
}
