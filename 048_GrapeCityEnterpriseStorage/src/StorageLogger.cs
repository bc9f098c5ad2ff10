/*
 * Loggers that forward every call to a logger made from the storage logger config, so storage code
 * can take ILogger or ILogger<T> whether or not a factory was configured.
 */
using GrapeCity.Enterprise.Storage.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;

namespace GrapeCity.Enterprise.Storage;

internal class StorageLogger<T> : ILogger<T>
{
    private readonly ILogger<T> _logger;

    public StorageLogger(StorageLoggerConfig config)
    {
        // Without a logger factory this uses NullLogger, which reports every level as disabled and
        // drops all messages.
        _logger = config.LoggerFactory?.CreateLogger<T>() ?? NullLogger<T>.Instance;
    }

    public IDisposable BeginScope<TState>(TState state) => _logger.BeginScope(state);

    public bool IsEnabled(LogLevel logLevel) => _logger.IsEnabled(logLevel);

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) =>
        _logger.Log(logLevel, eventId, state, exception, formatter);
}

internal class StorageLogger : ILogger
{
    private readonly ILogger _logger;

    public StorageLogger(StorageLoggerConfig config)
    {
        // All messages go to a single category named "Storage", with NullLogger used when no
        // factory is configured.
        _logger = config.LoggerFactory?.CreateLogger("Storage") ?? NullLogger.Instance;
    }

    public IDisposable BeginScope<TState>(TState state) => _logger.BeginScope(state);

    public bool IsEnabled(LogLevel logLevel) => _logger.IsEnabled(logLevel);

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) =>
        _logger.Log(logLevel, eventId, state, exception, formatter);
}
