/*
 * Holds one per-session setting: the Operations value UseAlternativeReadPermission.
 */
using GrapeCity.Enterprise.Storage.Facade;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal class StorageExecuteSessionConfig
    {
        public Operations UseAlternativeReadPermission { set; get; }
    }
}
