/*
 * Holds state shared by query builders: a logger, a model context, a parameter collection built
 * from that context and a prefix, and lists of table and column indexes plus a column-name map.
 * The lists and the map start empty, are public and settable, and are filled by callers.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Builders
{
    internal abstract class BuilderBase
    {
        protected ILogger Logger { get; }

        protected ILoggerFactory LoggerFactory { get; }

        public IParameterCollection LocalParameterList { get; set; }

        protected IModelContext ModelContext { get; set; }

        public List<int> TableNameIndexList { get; set; } = new List<int>();

        public List<int> ColumnNameIndexList { get; set; } = new List<int>();

        public Dictionary<string, string> ColumnNameDict { get; set; } = new Dictionary<string, string>();

        protected BuilderBase(ILoggerFactory loggerFactory, IModelContext modelContext, string prefix)
        {
            ModelContext = modelContext;
            // The collection is created from the same context and prefix given to the constructor;
            // the property is public and settable, so callers may replace it later.
            LocalParameterList = IParameterCollection.Create(modelContext, prefix);

            LoggerFactory = loggerFactory;
            // With no factory this falls back to NullLogger, so derived builders can log without
            // null checks; the logger category is the runtime type, so each subclass logs under
            // its own name.
            Logger = loggerFactory?.CreateLogger(GetType()) ?? NullLogger.Instance;
        }
    }
}
