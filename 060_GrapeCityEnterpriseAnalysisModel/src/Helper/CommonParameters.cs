/*
 * Bundles the model context, builder, extension info, logger, logger factory and prefix into one
 * mutable object that can be passed as a single argument; it runs no logic of its own.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Builders;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Helper
{
    internal class CommonParameters
    {
        public IModelContext ModelContext { get; set; }
        public BuilderBase Builder { get; set; }
        public ExtensionInfo ExtensionInfo { get; set; }
        public ILogger Logger { get; set; }
        public ILoggerFactory LoggerFactory { get; set; }
        public string Prefix { get; set; }

        /// <summary>
        /// Plain settable flag, false until something assigns it.
        /// </summary>
        public bool GlobalFilterUsed { get; set; }
    }
}
