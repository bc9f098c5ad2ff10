/*
 * Registers a singleton model service in a dependency injection container; that service hands out
 * one shared integrity validator and one shared serializer. Both are thin adapters with no fields:
 * the validator passes the model to its ValidateIntegrity call, and the serializer forwards to
 * DataAnalysisModelSerializer and the model's JSON methods.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Serialization;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Servicing
{
    /// <summary>
    /// Service extensions.
    /// </summary>
    public static class ServiceExtensions
    {
        /// <summary>
        /// Adds analytic model service to containter.
        /// </summary>
        /// <param name="services">Service collection.</param>
        public static IServiceCollection AddAnalyticModelService(this IServiceCollection services)
            => services.AddSingleton<IAnalyticModelService, AnalyticModelService>();
        
        private class AnalyticModelService : IAnalyticModelService
        {
            /// <summary>
            /// Static, so every AnalyticModelService instance returns these same two objects.
            /// </summary>
            private static readonly IAnalyticModelIntegrityValidator _integrityValidator = new AnalyticModelIntegrityValidator();
            private static readonly IAnalyticModelSerializer _serializer = new AnalyticModelSerializer();

            public IAnalyticModelIntegrityValidator GetIntegrityValidator()
                => _integrityValidator;

            public IAnalyticModelSerializer GetSerializer()
                => _serializer;
        }

        private class AnalyticModelIntegrityValidator : IAnalyticModelIntegrityValidator
        {
            public void ValidateIntegrity(IDataAnalysisModel dataAnalysisModel)
            {
                dataAnalysisModel.ValidateIntegrity();
            }
        }

        private class AnalyticModelSerializer : IAnalyticModelSerializer
        {
            public IDataAnalysisModel Deserialize(string jsonText)
                => DataAnalysisModelSerializer.Deserialize(jsonText);

            /// <summary>
            /// The argument must be a JObject at run time, or this cast throws
            /// InvalidCastException; false is passed on to FromJObject unchanged.
            /// </summary>
            public IDataAnalysisModel DeserializeFromJObject(object jsonObject)
                => DataAnalysisModelSerializer.FromJObject((JObject)jsonObject, false);

            public string Serialize(IDataAnalysisModel dataAnalysisModel)
                => dataAnalysisModel.SerializeToJson();

            /// <summary>
            /// Returns a JObject typed as object, the same kind DeserializeFromJObject accepts,
            /// built with the same false flag.
            /// </summary>
            public object SerializeToJObject(IDataAnalysisModel dataAnalysisModel)
                => dataAnalysisModel.ToJObject(false);
        }
    }
}
