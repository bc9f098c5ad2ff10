/*
 * Signature of one asynchronous pipeline stage, called with the run's PipelineContext.
 */
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Pipelines;

internal delegate Task StageCallDelegate(PipelineContext context);
