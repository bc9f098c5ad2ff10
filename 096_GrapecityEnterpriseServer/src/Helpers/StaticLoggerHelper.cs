using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Grapecity.Enterprise.Server.Helpers
{
    /// <summary>
    /// Loggers for static code (middleware set up in extension methods), made from the host's
    /// logger factory once Startup hands it over; before that they log nothing.
    /// </summary>
    public static class StaticLoggerHelper
    {
        private static ILoggerFactory _loggerFactory = NullLoggerFactory.Instance;

        public static void InitLoggerFactory(ILoggerFactory loggerFactory)
        {
            _loggerFactory = loggerFactory ?? NullLoggerFactory.Instance;
        }

        public static ILogger GetLogger(string categoryName)
        {
            return _loggerFactory.CreateLogger(categoryName);
        }
    }
}
