/*
 * Adds a terminal stage that ignores the continuation it is given, so no stage registered after it
 * ever runs.
 */
using System;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Pipelines
{
    internal static class RunExtensions
    {
        public static void Run(this PipelineBuilder builder, StageCallDelegate handler)
        {
            if (builder == null)
            {
                throw new ArgumentNullException(nameof(builder));
            }

            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            // The wrapper discards next and always returns the handler itself.
            builder.Use(_ =>
            {
                return handler;
            });
        }
    }
}
