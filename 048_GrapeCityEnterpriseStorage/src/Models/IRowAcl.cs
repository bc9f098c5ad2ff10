/*
 * Access entry for one role on a row, holding a signed byte for each operation.
 */
namespace GrapeCity.Enterprise.Storage.Models
{
    public interface IRowAcl
    {
        string Role { get; }
        sbyte Read { get; }
        sbyte Update { get; }
        sbyte Delete { get; }
        sbyte Execute { get; }
        sbyte ChangePermission { get; }
    }
}
