/*
 * Record of one theme update: its id, state, completion flag, and error code with context.
 */
namespace Grapecity.Enterprise.Server.Services
{
    public class UpdateThemeContext
    {
        public int ErrorCode { get; set; }

        public object ErrorContext { get; set; }

        public string Id { get; set; }

        public UpdateThemeState State { get; set; }

        public bool TaskCompleted { get; set; }
    }
}
