/*
 * Names Active Directory schema versions by their numeric schema version value.
 */
namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Provider.ActiveDirectory
{
    /// <summary>
    /// Unknown is zero, the enum default, so an uninitialized field reads as Unknown; numbers not
    /// listed can still be cast but match no name.
    /// </summary>
    internal enum ActiveDirectorySchemaVersion
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Windows Server 2000
        /// </summary>
        WindowsServer2000 = 13,
        /// <summary>
        /// Windows Server 2003 Rtm Sp1 / Sp2
        /// </summary>
        WindowsServer2003RtmSp1Sp2 = 30,
        /// <summary>
        /// Windows Server 2003 R2
        /// </summary>
        WindowsServer2003R2 = 31,
        /// <summary> 
        /// Windows Server 2008
        /// </summary>
        WindowsServer2008Rtm = 44,
        /// <summary> 
        /// Windows Server 2008 R2
        /// </summary>
        WindowsServer2008R2 = 47,
        /// <summary>
        /// Windows Server 2012 Release Candidate
        /// </summary>
        WindowsServer2012Rc = 56,
    }
}
