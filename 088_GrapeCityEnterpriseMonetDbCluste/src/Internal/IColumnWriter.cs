/*
 * Writes one column value to a BinaryWriter in its binary form.
 */
using System.IO;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal
{
    public interface IColumnWriter
    {
        void Write(BinaryWriter binaryWriter, object value);
    }
}
