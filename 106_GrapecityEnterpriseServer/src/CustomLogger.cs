using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using CorrelationId.Abstractions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Serilog.Context;
using Serilog.Core.Enrichers;
using Serilog.Events;

namespace Grapecity.Enterprise.Server
{
    /// <summary>
    /// Writes to the Serilog logger of T with the request's correlation id, the user's claims
    /// ("User" + claim type) and the controller and action names as properties. With
    /// useGlobalProperties the properties are pushed once by InitGlobalLogContext instead of
    /// around each entry.
    /// </summary>
    public class CustomLogger<T> : ILogger
    {
        private static readonly Serilog.ILogger _logger = Serilog.Log.ForContext<T>();

        private readonly Func<HttpContext> _getHttpContextFunc;
        private readonly Func<ControllerActionDescriptor> _getDescriptorFunc;
        private readonly bool _useGlobalProperties;

        public CustomLogger(Func<HttpContext> getHttpContextFunc, Func<ControllerActionDescriptor> getDescriptorFunc,
            bool useGlobalProperties = false)
        {
            _getHttpContextFunc = getHttpContextFunc;
            _getDescriptorFunc = getDescriptorFunc;
            _useGlobalProperties = useGlobalProperties;
        }

        private HttpContext HttpContext => _getHttpContextFunc?.Invoke();

        private ControllerActionDescriptor ActionDescriptor => _getDescriptorFunc?.Invoke();

        public IDisposable InitGlobalLogContext()
        {
            return _useGlobalProperties ? PushLogContext() : null;
        }

        public void Info(string message, params object[] args) => Write(LogEventLevel.Information, null, message, args);

        public void Debug(string message, params object[] args) => Write(LogEventLevel.Debug, null, message, args);

        public void Warning(string message, params object[] args) => Write(LogEventLevel.Warning, null, message, args);

        public void Error(Exception exception, string message, params object[] args) => Write(LogEventLevel.Error, exception, message, args);

        public void Fatal(Exception exception, string message, params object[] args) => Write(LogEventLevel.Fatal, exception, message, args);

        protected virtual string GetCorrelationId()
        {
            return HttpContext?.RequestServices?.GetService<ICorrelationContextAccessor>()?.CorrelationContext?.CorrelationId;
        }

        protected virtual IEnumerable<Claim> GetUserClaims()
        {
            return HttpContext?.User?.Claims ?? Enumerable.Empty<Claim>();
        }

        private void Write(LogEventLevel level, Exception exception, string messageTemplate, params object[] propertyValues)
        {
            if (_useGlobalProperties)
            {
                _logger.Write(level, exception, messageTemplate, propertyValues);
                return;
            }
            using (PushLogContext())
            {
                _logger.Write(level, exception, messageTemplate, propertyValues);
            }
        }

        private IDisposable PushLogContext()
        {
            var properties = new List<PropertyEnricher> { new PropertyEnricher("TCorrelationId", GetCorrelationId()) };
            properties.AddRange(GetUserClaims().GroupBy(c => c.Type)
                .Select(g => new PropertyEnricher("User" + g.Key, string.Join(", ", g.Select(c => c.Value)))));
            properties.Add(new PropertyEnricher("TControllerName", ActionDescriptor?.ControllerName));
            properties.Add(new PropertyEnricher("TActionName", ActionDescriptor?.ActionName));
            return LogContext.Push(properties.ToArray());
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (TryMapLevel(logLevel, out var level))
            {
                Write(level, exception, "{Message:l}", formatter != null ? formatter(state, exception) : state?.ToString());
            }
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            return TryMapLevel(logLevel, out var level) && _logger.IsEnabled(level);
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            return null;
        }

        private static bool TryMapLevel(LogLevel level, out LogEventLevel result)
        {
            switch (level)
            {
                case LogLevel.Debug: result = LogEventLevel.Debug; return true;
                case LogLevel.Information: result = LogEventLevel.Information; return true;
                case LogLevel.Warning: result = LogEventLevel.Warning; return true;
                case LogLevel.Error: result = LogEventLevel.Error; return true;
                case LogLevel.Critical: result = LogEventLevel.Fatal; return true;
                default: result = default; return false;
            }
        }
    }
}
