/*
 * Lists the value kinds a SQL literal can carry, including null.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.Expression
{
    public enum LiteralValueType
    {
        Number,
        String,
        Boolean,
        Blob,
        Null
    }
}
