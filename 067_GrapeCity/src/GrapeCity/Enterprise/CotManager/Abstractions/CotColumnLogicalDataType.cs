using System;

namespace GrapeCity.Enterprise.CotManager.Abstractions
{
    /// <summary>
    /// Logical type of a column, independent of the storage type the database uses.
    /// </summary>
    public enum CotColumnLogicalDataType
    {
        Number,
        Text,
        DateTime,
        Date,
        Boolean,
        GUID,
        Binary,
        // Names the writers (066) and the COT worker (068) use for the same types.
        Guid = GUID,
        Base64 = Binary,
        General = Number,
    }
}
