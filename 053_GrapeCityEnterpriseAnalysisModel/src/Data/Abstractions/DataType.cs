using System;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions
{
    /// <summary>
    /// The data type of a query value, as flags: a function accepting several types takes their
    /// union (Number for any numeric type, Any for every type). DateTime is Date and Time together.
    /// The other names are the spellings the providers and compilers use for the same types.
    /// </summary>
    [Flags]
    public enum DataType
    {
        Unidentified = 0,
        Date = 1,
        Float = 2,
        Decimal = 4,
        Integer = 8,
        Boolean = 16,
        String = 32,
        Binary = 64,
        Time = 128,
        Guid = 256,
        JSON = 512,
        EntityKey = 1024,

        DateTime = Date | Time,
        Number = Float | Decimal | Integer,
        Numeric = Number,
        Any = DateTime | Number | Boolean | String | Binary | Guid,
        All = Any,

        Null = Unidentified,
        None = Unidentified,
        Unknown = Unidentified,
        Real = Float,
        Double = Float,
        Int = Integer,
        Long = Integer,
        Int64 = Integer,
        Undefined = Unidentified,
        Int32 = Integer,
        BigInt = Integer,
        Binary16 = Binary,
        Bool = Boolean,
        Text = String,
        VarChar = String,
        NVarChar = String,
        Bytes = Binary,
        Blob = Binary,
        BinaryLarge = Binary,
        Single = Float,
        Object = Any
    }
}
