/*
 * Gives each session factory a short random identifier that tells factories apart in lock log
 * messages.
 */
using GrapeCity.Enterprise.Storage.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal class SessionFactoryIdentifier: ISessionFactoryIdentifier
    {
        public SessionFactoryIdentifier(StorageLoggerConfig loggerConfig)
        {
            // The "n" format gives 32 hex digits without hyphens, and the first 8 become the
            // identifier; a missing logger config falls back to a no-op logger.
            Identifier = Guid.NewGuid().ToString("n").Substring(0, 8);
            (loggerConfig?.LoggerFactory?.CreateLogger<SessionFactoryIdentifier>() ?? NullLogger<SessionFactoryIdentifier>.Instance)
                .LogDebug("StorageSessionFactory identifier assigned: {@identifier}", Identifier);
        }

        public string Identifier { get; }
    }
}
