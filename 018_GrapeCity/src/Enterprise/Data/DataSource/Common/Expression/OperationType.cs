/*
 * Distinguishes SQL operations with one operand from those with two.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.Expression
{
    public enum OperationType
    {
        Unary,
        Binary
    }
}
