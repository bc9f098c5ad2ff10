// Stand-in for the DM (Dameng) database driver, which no package registry serves: the driver's
// column types that callers name.
namespace Dm
{
    public enum DmDbType
    {
        Char,
        VarChar,
        Int16,
        UInt16,
        Int32,
        UInt32,
        Int64,
        UInt64,
        Float,
        Double,
        Decimal,
        DateTime,
    }
}
