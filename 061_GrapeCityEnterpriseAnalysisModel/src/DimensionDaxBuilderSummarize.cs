/*
 * Declares the summarizing variant of the dimension DAX builder, which adds no members and takes
 * all its behaviour from its base class.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.Enterprise.AnalysisModel.ProviderInfo;
using GrapeCity.Enterprise.Analysis.Modeling.Query;
using GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine;
 
 
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
	internal class DimensionDaxBuilderSummarize : DimensionBuilderHasCalcDimensions
	{
		/// <summary>
		/// Passes every argument through unchanged, so an instance behaves as its base configured
		/// with the same model, attributes, global filter, extension info, logging and model
		/// context.
		/// </summary>
		public DimensionDaxBuilderSummarize(PivotModel model, List<CustomAttributeExt> customAttributes, FilterTree globalFilter, IReadOnlyDictionary<string, object> extensionInfo, ILoggerFactory loggerFactory, IModelContext modelContext) : base(model, customAttributes, globalFilter, extensionInfo, loggerFactory, modelContext)
		{
		}
	}
}
