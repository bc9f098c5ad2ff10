using Kdbndp;
using System;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Kingbase.Extract
{
    /// <summary>
    /// Binds a .NET type to its column type name, provider type and binary COPY writer.
    /// </summary>
    internal class KdbndpMap
    {
        /// <summary>
        /// ClrType corresponds to the Clr Type.
        /// </summary>
        public Type ClrType { get; set; }

        /// <summary>
        /// DbColumnTypeName corresponds to the Kingbase column type name.
        /// </summary>
        public string DbColumnTypeName { get; set; }

        /// <summary>
        /// KdbndpDbType corresponds to the Kdbndp DbType.
        /// </summary>
        public KdbndpTypes.KdbndpDbType KdbndpDbType { get; set; }

        /// <summary>
        /// Delegate that writes values to Kdbndp bulk binary writer.
        /// </summary>
        public Action<KdbndpBinaryImporter, object> Writer { get; set; }
    }
}
