using System.IO;

namespace GrapeCity.Enterprise.CotManager.Internal
{
    /// <summary>
    /// Writes one column value in the binary layout of a MonetDB bulk-load file.
    /// </summary>
    public interface IColumnWriter
    {
        void Write(BinaryWriter binaryWriter, object value);
    }
}
