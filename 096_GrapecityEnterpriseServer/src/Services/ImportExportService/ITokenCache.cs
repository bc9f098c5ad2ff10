namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    /// <summary>
    /// InitToken keeps an existing token. Only a session without one gets the empty string.
    /// </summary>
    public interface ITokenCache
    {
        /// <summary>
        /// If current session do not has a token, then set token to empty string.
        /// This is used for tracking whether the current token use to identify the
        /// session in which user starts the export/import process.
        /// </summary>
        void InitToken();

        void SetToken(string token);

        string GetToken();

        bool HasToken { get; }
    }
}
