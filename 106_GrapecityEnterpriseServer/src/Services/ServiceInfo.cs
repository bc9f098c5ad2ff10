/*
 * Mutable result record: a type, content, success flag and description, all unvalidated.
 */
namespace Grapecity.Enterprise.Server.Services
{
   public class ServiceInfo
    {
        public string Type { get; set; }
        public string Content { get; set; }
        public bool IsSuccess { get; set; }
        public string Description { get; set; }
    }
}
