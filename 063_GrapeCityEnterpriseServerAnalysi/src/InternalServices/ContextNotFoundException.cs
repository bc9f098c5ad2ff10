/*
 * Exception recording which security-filter context, organization or user, and which property name
 * could not be resolved.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices
{
    internal class ContextNotFoundException : Exception
    {
        public SecurityFilterContextType ContextType { get; set; }

        public string ContextName { get; set; }
    }
}
