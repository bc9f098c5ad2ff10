/*
 * Lists the four SQL statement kinds: select, insert, update, delete.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.Expression
{
    public enum StatementType
    {
        Select,
        Insert,
        Update,
        Delete
    }
}
