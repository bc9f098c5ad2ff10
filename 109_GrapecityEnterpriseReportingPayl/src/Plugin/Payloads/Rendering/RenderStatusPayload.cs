/*
 * State of one rendering job as reported back, including error details, a numeric status code and
 * whether the result came from the cache.
 */
namespace Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Rendering
{
    public class RenderStatusPayload
    {
        public int PageCount { get; set; }
        public string DocumentId { get; set; }
        public string ViewId { get; set; }
        public string Status { get; set; }
        public string Error { get; set; }
        public string StackTrace { get; set; }
        public int StatusCode { get; set; }
        public bool IsCached { get; set; }
    }
}
