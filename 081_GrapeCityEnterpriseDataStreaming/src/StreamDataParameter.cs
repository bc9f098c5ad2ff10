using System;
using System.Data;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.Streaming.Client
{
    /// <summary>
    /// StreamDataParameter (.Net Core)
    /// </summary>
    internal class StreamDataParameter : DbParameter
    {
        /// <summary>
        /// The default is String. The Value setter overwrites this on every assignment, so an
        /// explicit DbType only lasts if it is set after Value.
        /// </summary>
        private DbType _dbType = DbType.String;
        private ParameterDirection _direction = ParameterDirection.Input;
        private bool _isNullable = true;
        private object _value;
        private int _size;
        private string _sourceColumn; //"The name of the source column" - ReSharper
        private bool _sourceColumnNullMapping; //"A mapping of null source values"

        /// <summary>
        /// Creates a new instance of the StreamDataParameter class.
        /// </summary>
        public StreamDataParameter()
        {
        }

        /// <summary>
        /// Gets or sets the DbType of the parameter.
        /// </summary>
        /// <returns>
        /// One of the <see cref="T:System.Data.DbType"/> values. The default is <see cref="F: System.Data.DbType.String"/>.
        /// </returns>
        /// <exception cref="System.ArgumentException">
        /// The property is not set to a valid <see cref="T:System.Data.DbType"/>.
        /// </exception>
        public override DbType DbType
        {
            get { return _dbType; }
            set { _dbType = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the parameter is input-only, output-only, bidirectional, or a
        /// stored procedure return value parameter.
        /// </summary>
        /// <returns>
        /// One of the <see cref="T:System.Data.ParameterDirection"/> values. The default is Input.
        /// </returns>
        public override ParameterDirection Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the parameter accepts null values.
        /// </summary>
        public override bool IsNullable
        {
            get { return _isNullable; }
            set { _isNullable = value; }
        }

        /// <summary>
        /// Gets or sets the name of the <see cref="T:System.Data.Common.DbParameter"/>.
        /// </summary>
        /// <returns>
        /// The name of the <see cref="T:System.Data.Common.DbParameter"/>. The default is an empty string ("").
        /// </returns>
        public override string ParameterName { get; set; }

        /// <summary>
        /// Gets or sets the maximum size, in bytes, of the data within the column.
        /// </summary>
        /// <returns>
        /// The maximum size, in bytes, of the data within the column. The default value is inferred from the parameter
        /// value.
        /// </returns>
        public override int Size
        {
            get { return _size; }
            set { _size = value; }
        }

        /// <summary>
        /// Gets or sets the name of the source column mapped to the DataSet and used for loading or returning the
        /// <see cref="P:System.Data.Common.DbParameter.Value"/>.
        /// </summary>
        /// <returns>
        /// The name of the source column mapped to the DataSet. The default is an empty string.
        /// </returns>
        public override string SourceColumn
        {
            get { return _sourceColumn; }
            set { _sourceColumn = value; }
        }

        /// <summary>
        /// Sets or gets a value which indicates whether the source column is nullable. This allows <see
        /// cref="T:System.Data.Common.DbCommandBuilder"/> to correctly generate Update statements for
        /// nullable columns.
        /// </summary>
        /// <returns>
        /// true if the source column is nullable; false if it is not.
        /// </returns>
        public override bool SourceColumnNullMapping
        {
            get { return _sourceColumnNullMapping; }
            set { _sourceColumnNullMapping = value; }
        }

        /// <summary>
        /// Gets or sets the value of the parameter.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Object"/> that is the value of the parameter. The default value is null.
        /// </returns>
        public override object Value
        {
            get { return _value; }
            set
            {
                // Assigning Value re-infers DbType from the runtime type and discards any DbType
                // set earlier. For example, Value = 5L gives Int64 and Value = null gives String.
                if (value != null)
                {
                    _dbType = GetDbTypeFromType(value.GetType());
                }
                else
                {
                    _dbType = DbType.String;
                }

                _value = value;
            }
        }

        /// <summary>
        /// Resets the DbType property to its original settings.
        /// </summary>
        public override void ResetDbType()
        {
            // Resets to String, the same as a parameter with no value. It does not restore the
            // type inferred from the current Value.
            _dbType = DbType.String;
        }

        /// <summary>
        /// Matches exact runtime types only. A boxed int? reports int, but an enum value reports
        /// its enum type and so falls through to String.
        /// </summary>
        private static DbType GetDbTypeFromType(Type type)
        {
            if (type == typeof(bool))
            {
                return DbType.Boolean;
            }

            if (type == typeof(byte))
            {
                return DbType.Byte;
            }

            if (type == typeof(sbyte))
            {
                return DbType.SByte;
            }

            // Only byte[] maps to Binary. Arrays of any other element type end up as String.
            if (type == typeof(byte[]))
            {
                return DbType.Binary;
            }

            if (type == typeof(short))
            {
                return DbType.Int16;
            }

            if (type == typeof(ushort))
            {
                return DbType.UInt16;
            }

            if (type == typeof(int))
            {
                return DbType.Int32;
            }

            if (type == typeof(uint))
            {
                return DbType.UInt32;
            }

            if (type == typeof(long))
            {
                return DbType.Int64;
            }

            if (type == typeof(ulong))
            {
                return DbType.UInt64;
            }

            if (type == typeof(decimal))
            {
                return DbType.Decimal;
            }

            if (type == typeof(float))
            {
                return DbType.Single;
            }

            if (type == typeof(double))
            {
                return DbType.Double;
            }

            if (type == typeof(DateTime))
            {
                return DbType.DateTime;
            }

            if (type == typeof(DateTimeOffset))
            {
                return DbType.DateTimeOffset;
            }

            // Everything not listed maps to String, including string, char, Guid, TimeSpan and
            // enums.
            return DbType.String;
        }
    }
}
