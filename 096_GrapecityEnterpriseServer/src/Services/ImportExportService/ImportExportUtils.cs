/*
 * Builds per-session storage keys. Each key starts with the session id and a kind-specific infix,
 * so entries for different sessions and different kinds stay apart.
 */
namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    public static class ImportExportUtils
    {
        /// <summary>
        /// Example: AttachmentKey("s1", "a7") gives "s1_attachment_a7".
        /// </summary>
        public static string AttachmentKey(string sessionId, string attachmentKey) =>
            $"{sessionId}_attachment_{attachmentKey}";

        public static string ResourceKey(string sessionId, string resourceKey) =>
            $"{sessionId}_resource_{resourceKey}";

        public static string DocResultKey(string sessionId, string docId) =>
            $"{sessionId}_docrst_{docId}";

        public static string SetResultKey(string sessionId, string setId) =>
            $"{sessionId}_setrst_{setId}";

        /// <summary>
        /// Unlike the per-item keys above, these take only the session id, giving one key per
        /// session.
        /// </summary>
        public static string DocResultsKey(string sessionId) =>
            $"{sessionId}_doc_results";

        public static string SetResultsKey(string sessionId) =>
            $"{sessionId}_set_results";

        public static string ExceptionKey(string sessionId) =>
            $"{sessionId}_exception_key";

        public static string CompleteFlagKey(string sessionId) =>
            $"{sessionId}_complete_flag";
    }
}
