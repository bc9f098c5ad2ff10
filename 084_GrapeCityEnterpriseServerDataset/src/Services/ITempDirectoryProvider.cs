/*
 * Exposes the directory for temporary data files as a DirectoryInfo.
 */
using System.IO;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    internal interface ITempDirectoryProvider
    {
        DirectoryInfo TempDataFileDirectory { get; }
    }
}
