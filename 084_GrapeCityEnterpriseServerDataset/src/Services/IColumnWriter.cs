/*
 * Writes a single value through a BinaryWriter that the caller supplies.
 */
using System.IO;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    internal interface IColumnWriter
    {
        void Write(BinaryWriter binaryWriter, object value);
    }
}
