// Stand-in for the KingbaseES driver Kdbndp, which no package registry serves: the driver's type
// names, the PostgreSQL types KingbaseES shares.
using System;

namespace KdbndpTypes
{
    public enum KdbndpDbType
    {
        Bigint = NpgsqlTypes.NpgsqlDbType.Bigint,
        Boolean = NpgsqlTypes.NpgsqlDbType.Boolean,
        Double = NpgsqlTypes.NpgsqlDbType.Double,
        Integer = NpgsqlTypes.NpgsqlDbType.Integer,
        Numeric = NpgsqlTypes.NpgsqlDbType.Numeric,
        Real = NpgsqlTypes.NpgsqlDbType.Real,
        Smallint = NpgsqlTypes.NpgsqlDbType.Smallint,
        Text = NpgsqlTypes.NpgsqlDbType.Text,
        Timestamp = NpgsqlTypes.NpgsqlDbType.Timestamp,
    }

    public readonly struct KdbndpDateTime
    {
        private readonly DateTime _value;

        public KdbndpDateTime(DateTime value)
        {
            _value = value;
        }

        public DateTime ToDateTime() => _value;
    }
}
