/*
 * Names the keys under which license-table rows are stored, and picks the region-specific key for
 * the machine identity.
 */
namespace GrapeCity.Enterprise.Identity.Services.License
{
    internal static class IdentityKeys
    {
        internal const string FirstRunTimeKey1 = "vsdf22";
        internal const string FirstRunTimeKey2 = "vbefhhh";
        internal const string MachineIdentityKeyEN = "hjrjrt6";
        internal const string MachineIdentityKeyCN = "2fd2fr23d";
        internal const string CredentialKeyNamePrefix = "27793231d44ed465192dad85131210b1";
        internal const string CNKeyNamePrefix = "#CN";
        internal const string MachineOrClusterNameKey = "mcn900112";

        /// <summary>
        /// Evaluated once when the type is initialized, so a region change made afterwards does not
        /// switch the key this process reads and writes.
        /// </summary>
        internal static readonly string MachineIdentityKey = (IdentityRegionDefines)IdentityRegionHolder.IdentityRegion == IdentityRegionDefines.CN ? MachineIdentityKeyCN : MachineIdentityKeyEN;
    }
}
