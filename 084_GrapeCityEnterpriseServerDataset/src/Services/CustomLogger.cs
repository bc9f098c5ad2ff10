/*
 * Routes application log calls and Microsoft.Extensions.Logging calls into one static Serilog
 * logger per T, enriched with request details. Info, Debug, Warning, Error and Fatal go through
 * Write. Unless useGlobalProperties is set, each write pushes the correlation id, the user's
 * claims, and the controller and action names onto Serilog's LogContext for that one event. With
 * it set, Write adds nothing, and the context comes only from a handle returned by
 * InitGlobalLogContext. The ILogger members forward to the Serilog logger when it also implements
 * ILogger. Otherwise Log maps the level, builds a LogEvent from the state in CompatibleLog and
 * writes it through the same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.Extensions.Logging;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Serilog.Context;
using Serilog.Core.Enrichers;
using Serilog.Events;
using Serilog.Extensions.Logging;
using Serilog.Parsing;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    /// <summary>
    /// GlobalLogger wrapper.
    /// </summary>
    internal class CustomLogger<T> : ILogger
    {
        /// <summary>
        /// The delegate is called on each property access, so every log call reads the current
        /// request. A null delegate yields a null HttpContext, and the request-based properties
        /// become null or absent.
        /// </summary>
        private readonly Func<HttpContext> _getHttpContextFunc;
        private readonly Func<ControllerActionDescriptor> _getDescriptorFunc;
        /// <summary>
        /// When false, context is pushed on every write; when true, it comes from a single push in
        /// InitGlobalLogContext.
        /// </summary>
        private readonly bool useGlobalProperties = false;

        /// <summary>
        /// use global configuration.
        /// </summary>
        public CustomLogger(Func<HttpContext> getHttpContextFunc, Func<ControllerActionDescriptor> getDescriptorFunc,
            bool useGlobalProperties = false)
        {
            _getHttpContextFunc = getHttpContextFunc;
            _getDescriptorFunc = getDescriptorFunc;
            this.useGlobalProperties = useGlobalProperties;
        }

        /// <summary>
        /// Returns null when useGlobalProperties is false. Otherwise the properties stay on
        /// LogContext until the returned handle is disposed, with values captured at push time
        /// rather than at each write.
        /// </summary>
        public IDisposable InitGlobalLogContext()
        {
            if(useGlobalProperties)
            {
                return GenerateLogContext(CollectLogContext());
            }
            else return null;
        }
        /// <summary>
        /// Succeeds only if the Serilog logger object also implements Microsoft's ILogger. Log,
        /// IsEnabled and BeginScope then forward to it and skip the mapping below.
        /// </summary>
        private static bool CompatibleWithMicrosoftLog(out ILogger compatibleLogger)
        {
            compatibleLogger = (object)_logger as ILogger;
            return compatibleLogger != null;
        }
        /// <summary>
        /// Static per closed generic type, so every CustomLogger&lt;T&gt; with the same T shares
        /// one logger with T as its source context.
        /// </summary>
        private static Serilog.ILogger _logger { get; } = Serilog.Log.ForContext<T>();

        /// <summary>
        /// dispose: false keeps the provider from disposing the shared logger; here it only serves
        /// to open scopes in BeginScope.
        /// </summary>
        private static SerilogLoggerProvider _serilogLoggerProvider { get; } = new SerilogLoggerProvider(_logger, dispose: false);

        private HttpContext HttpContext => _getHttpContextFunc?.Invoke();
        private ControllerActionDescriptor ActionDescriptor => _getDescriptorFunc?.Invoke();

        public void Info(string message, params object[] args)
        {
            Write(LogEventLevel.Information, null, message, args);
        }

        public void Debug(string message, params object[] args)
        {
            Write(LogEventLevel.Debug, null, message, args);
        }

        public void Error(Exception exception, string message, params object[] args)
        {
            Write(LogEventLevel.Error, exception, message, args);
        }

        public void Warning(string message, params object[] args)
        {
            Write(LogEventLevel.Warning, null, message, args);
        }

        public void Fatal(Exception exception, string message, params object[] args)
        {
            Write(LogEventLevel.Fatal, exception, message, args);
        }
        private void WriteWithContext(LogEventLevel level, Exception exception, string messageTemplate, params object[] propertyValues)
        {
            using (GenerateLogContext(CollectLogContext()))
            {
                _logger.Write(level, exception, messageTemplate, propertyValues);
            }
        }
        /// <summary>
        /// only log with message templates.
        /// </summary>
        private void Write(LogEventLevel level, Exception exception, string messageTemplate, params object[] propertyValues)
        {
            // With useGlobalProperties set, only the properties of an active InitGlobalLogContext
            // handle, if any, reach the event.
            if (!useGlobalProperties)
            {
                WriteWithContext(level, exception, messageTemplate, propertyValues);
            }
            else
                _logger.Write(level, exception, messageTemplate, propertyValues);
        }
        private void WriteWithContext(LogEvent logEvent)
        {
            using (GenerateLogContext(CollectLogContext()))
            {
                _logger.Write(logEvent);
            }
        }
        /// <summary>
        /// log <paramref name="logEvent"/>
        /// </summary>
        private void Write(LogEvent logEvent)
        {
            // Same choice as the template overload. Events built by CompatibleLog come through
            // here, so they get the request properties too.
            if (!useGlobalProperties)
            {
                WriteWithContext(logEvent);
            }
            else _logger.Write(logEvent);
        }

        /// <summary>
        /// Returns null when there is no HttpContext, when ICorrelationContextAccessor is not
        /// registered, or when it holds no current context. Resolving through GetService lets
        /// logging work when those services are not registered.
        /// </summary>
        protected virtual string GetCorrelationId()
        {
            var serviceProvider = HttpContext?.RequestServices;
            string correlationId = null;
            if (serviceProvider != null)
            {
                //check CorrelationId services is registerd.
                if (serviceProvider.GetService(typeof(CorrelationId.Abstractions.ICorrelationContextAccessor)) is CorrelationId.Abstractions.ICorrelationContextAccessor correlationContextAccessor)
                {
                    correlationId = correlationContextAccessor?.CorrelationContext?.CorrelationId;
                }
            }
            return correlationId;
        }

        /// <summary>
        /// Yields nothing without an HttpContext or user. Enumeration is lazy, so claims are read
        /// only when CollectLogContext is enumerated.
        /// </summary>
        protected virtual IEnumerable<System.Security.Claims.Claim> GetUserClaims()
        {
            var claimsPrincipal = HttpContext?.User;
            if (claimsPrincipal != null)
            {
                foreach (var claim in claimsPrincipal.Claims)
                {
                    yield return claim;
                }
            }
        }

        /// <summary>
        /// Claims are grouped by type and joined into one property named "User" plus the type, each
        /// value taken through Utils.GetClaimValue. For example, two role claims with values admin
        /// and viewer become Userrole = "admin, viewer". A null correlation id, controller name or
        /// action name is still pushed, as a null property.
        /// </summary>
        private IEnumerable<(string, object)> CollectLogContext()
        {
            yield return ("TCorrelationId", GetCorrelationId());
            foreach (var claimInfo in GetUserClaims().GroupBy(p => p.Type)
                .Select(p => ("User" + p.Key, string.Join(", ", p.Select(q => Utils.Utils.GetClaimValue(q))))))
            {
                yield return (claimInfo.Item1, claimInfo.Item2);
            }
            yield return ("TControllerName", ActionDescriptor?.ControllerName);
            yield return ("TActionName", ActionDescriptor?.ActionName);
        }
        /// <summary>
        /// binding property enrichers to logger pipeline.
        /// </summary>
        private IDisposable GenerateLogContext(IEnumerable<(string, object)> args)
        {
            if (args == null)
            {
                throw new ArgumentNullException(nameof(args));
            }

            // ToArray enumerates the lazy sequence once, here, so the properties reflect the
            // request at push time.
            return LogContext.Push(args.Select(p => new PropertyEnricher(p.Item1, p.Item2)).ToArray());
        }
        public void Log<TState>(Microsoft.Extensions.Logging.LogLevel logLevel, Microsoft.Extensions.Logging.EventId eventId,
            TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (CompatibleWithMicrosoftLog(out var compatibleLogger))
            {
                compatibleLogger.Log(logLevel, eventId, state, exception, formatter);
                return;
            }
            // The unmapped levels, Trace and None, are dropped silently here.
            if (!TryMapLevel(logLevel, out var mapped))
            {
                return;
            }
            this.CompatibleLog(mapped, eventId, state, exception, formatter);
        }

        public bool IsEnabled(Microsoft.Extensions.Logging.LogLevel logLevel)
        {
            if (CompatibleWithMicrosoftLog(out var compatibleLogger))
            {
                return compatibleLogger.IsEnabled(logLevel);
            }
            // In this branch, mapped levels are reported as enabled without consulting the Serilog
            // logger's minimum level.
            return TryMapLevel(logLevel, out var _);
        }
        public IDisposable BeginScope<TState>(TState state)
        {
            if (CompatibleWithMicrosoftLog(out var compatibleLogger))
            {
                return compatibleLogger.BeginScope(state);
            }
            // Returns the provider's scope handle; the scope lasts until that handle is disposed.
            return _serilogLoggerProvider.BeginScope(state);
        }
        private static bool TryMapLevel(Microsoft.Extensions.Logging.LogLevel level, out LogEventLevel result)
        {
            result = default;
            switch (level)
            {
                case Microsoft.Extensions.Logging.LogLevel.Debug:
                    result = LogEventLevel.Debug;
                    break;
                case Microsoft.Extensions.Logging.LogLevel.Information:
                    result = LogEventLevel.Information;
                    break;
                case Microsoft.Extensions.Logging.LogLevel.Warning:
                    result = LogEventLevel.Warning;
                    break;
                case Microsoft.Extensions.Logging.LogLevel.Error:
                    result = LogEventLevel.Error;
                    break;
                case Microsoft.Extensions.Logging.LogLevel.Critical:
                    result = LogEventLevel.Fatal;
                    break;
                default:
                    return false;
            }
            return true;
        }
        // ---------------- internals
        private void CompatibleLog<TState>(LogEventLevel logLevel,
            Microsoft.Extensions.Logging.EventId eventId, TState state, Exception exception,
            Func<TState, Exception, string> formatter)
        {
            // Turns Microsoft.Extensions.Logging state into a Serilog event. The
            // "{OriginalFormat}" entry becomes the template and other pairs become properties; a
            // key starting with "@" is destructured under its name without the "@". For example,
            // LogInformation("Loaded {Count} rows", 5) gives template "Loaded {Count} rows" and
            // property Count = 5.
            string messageTemplate = null;
            var properties = new List<LogEventProperty>();

            if (state is IEnumerable<KeyValuePair<string, object>> structure)
            {
                foreach (var property in structure)
                {
                    if (property.Key == "{OriginalFormat}" && property.Value is string)
                    {
                        messageTemplate = (string)property.Value;
                    }
                    else if (property.Key.StartsWith("@"))
                    {
                        if (_logger.BindProperty(property.Key.Substring(1), property.Value, true, out var destructured))
                        {
                            properties.Add(destructured);
                        }
                    }
                    else if (_logger.BindProperty(property.Key, property.Value, false, out var bound))
                    {
                        properties.Add(bound);
                    }
                }
                // A non-generic state type that supplied no template is logged under its own type
                // name; a class Foo yields template "{Foo:l}" with the formatted text as value.
                // Generic states without a template, such as a Dictionary<string, object>, fall
                // through to the State fallback.
                var stateType = state.GetType();
                var stateTypeInfo = stateType.GetTypeInfo();
                if (messageTemplate == null && !stateTypeInfo.IsGenericType)
                {
                    messageTemplate = "{" + stateType.Name + ":l}";
                    if (_logger.BindProperty(stateType.Name, AsLoggableValue(state, formatter), false, out var stateTypeProperty))
                    {
                        properties.Add(stateTypeProperty);
                    }
                }
            }

            // Fallback when no template was found. The value is the formatter's text when a
            // formatter exists, else the state itself. It is bound as State, or as Message when
            // the state is null but a formatter exists; ":l" renders strings without quotes.
            if (messageTemplate == null)
            {
                string propertyName = null;
                if (state != null)
                {
                    propertyName = "State";
                    messageTemplate = "{State:l}";
                }
                else if (formatter != null)
                {
                    propertyName = "Message";
                    messageTemplate = "{Message:l}";
                }

                if (propertyName != null && _logger.BindProperty(propertyName, AsLoggableValue(state, formatter), false, out var property))
                {
                    properties.Add(property);
                }
            }

            // EventId is added only when it carries a nonzero Id or a name.
            if (eventId.Id != 0 || eventId.Name != null)
            {
                properties.Add(CreateEventIdProperty(eventId));
            }

            // With a null state and no formatter the template is empty, and the event still
            // carries its properties.
            var parsedTemplate = new MessageTemplateParser().Parse(messageTemplate ?? "");
            // The timestamp is taken when this method runs, in local time with its offset.
            var evt = new LogEvent(System.DateTimeOffset.Now, logLevel, exception, parsedTemplate, properties);
            Write(evt);
        }
        /// <summary>
        /// The formatter is called with a null exception, so its text never includes the exception;
        /// the exception travels on the LogEvent instead.
        /// </summary>
        private static object AsLoggableValue<TState>(TState state, Func<TState, Exception, string> formatter)
        {
            object sobj = state;
            if (formatter != null)
            {
                sobj = formatter(state, null);
            }

            return sobj;
        }

        /// <summary>
        /// Builds EventId as a structure holding Id and/or Name; for example, new EventId(7) gives
        /// EventId { Id: 7 }.
        /// </summary>
        private static LogEventProperty CreateEventIdProperty(Microsoft.Extensions.Logging.EventId eventId)
        {
            var properties = new List<LogEventProperty>(2);
            if (eventId.Id != 0)
            {
                properties.Add(new LogEventProperty("Id", new ScalarValue(eventId.Id)));
            }

            if (eventId.Name != null)
            {
                properties.Add(new LogEventProperty("Name", new ScalarValue(eventId.Name)));
            }

            return new LogEventProperty("EventId", new StructureValue(properties));
        }
    }
}
