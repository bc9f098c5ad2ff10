// Stand-in for the SAP HANA vendor driver (Sap.Data.Hana.Core.v2.1): the reader type, its HANA
// getters and HanaDecimal. No reader is ever made, since the stand-in cannot connect.
using System.Data.Common;

namespace Sap.Data.Hana
{
    public abstract class HanaDataReader : DbDataReader
    {
        public abstract HanaDecimal GetHanaDecimal(int ordinal);

        public abstract TimeSpan GetTimeSpan(int ordinal);
    }

    public readonly struct HanaDecimal
    {
        private readonly decimal _value;

        public HanaDecimal(decimal value)
        {
            _value = value;
        }

        public decimal ToDecimal() => _value;
    }

    public sealed class HanaException : DbException
    {
        public HanaException(string message) : base(message) { }
    }

    public static class HanaMetaDataCollectionNames
    {
        public const string Views = "Views";
        public const string Procedures = "Procedures";
        public const string ProcedureParameters = "ProcedureParameters";
        public const string IndexColumns = "IndexColumns";
        public const string ForeignKeys = "ForeignKeys";
    }
}
