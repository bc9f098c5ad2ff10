namespace StartCyravexServices
{
    /// <summary>
    /// Exit codes of the installer helper that have a name; the other steps return their own
    /// numbers (30x built-in database, 40x service, 501 health check).
    /// </summary>
    internal enum ErrorType
    {
        Normal = 0,
        InstallFailed = 1,
        UnDotnetCore6Env = 101,
        UnzipPostgresZipFailed = 301,
        RegisterLicenseFailedButSuccessRun = 10000,
    }
}
