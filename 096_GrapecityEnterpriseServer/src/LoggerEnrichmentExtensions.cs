using System;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Grapecity.Enterprise.Server
{
    public static class LoggerEnrichmentExtensions
    {
        /// <summary>
        /// Adds a property whose value is read when each event is written (for example the
        /// current correlation id); a null value adds nothing.
        /// </summary>
        public static LoggerConfiguration WithDynamicProperty(this LoggerEnrichmentConfiguration enrich, string name, Func<object> valueFactory)
        {
            return enrich.With(new DynamicPropertyEnricher(name, valueFactory));
        }

        private sealed class DynamicPropertyEnricher : ILogEventEnricher
        {
            private readonly string _name;
            private readonly Func<object> _valueFactory;

            public DynamicPropertyEnricher(string name, Func<object> valueFactory)
            {
                _name = name;
                _valueFactory = valueFactory;
            }

            public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
            {
                var value = _valueFactory();
                if (value != null)
                {
                    logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty(_name, value));
                }
            }
        }
    }
}
