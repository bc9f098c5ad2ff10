using GrapeCity.Enterprise.Storage.Facade;
using System;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// Options for VersionUpdateConfig.
    /// </summary>
    [Flags]
    public enum VersionUpdateOptions
    {
        /// <summary>
        /// Keep version no unchanged when updating envelopes.
        /// </summary>
        AlwaysKeepVersion = 1,
    }
}
