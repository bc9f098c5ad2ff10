/*
 * Adds a stage that chooses, on each call, between branch pipelines by testing a predicate on the
 * context. Both branches are configured immediately on empty builders. When the outer pipeline is
 * built, each branch gets the outer continuation appended through Run, so after the branch
 * finishes, control rejoins the main chain.
 */
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context;
using System;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Pipelines
{
    internal static class UseWhenExtensions
    {
        public static PipelineBuilder UseWhen(this PipelineBuilder builder,
            Func<PipelineContext, bool> predicate,
            Action<PipelineBuilder> ifTureConfig,
            Action<PipelineBuilder>? ifFalseConfig = null)
        {
            if (builder == null)
            {
                throw new ArgumentNullException("app");
            }

            if (predicate == null)
            {
                throw new ArgumentNullException(nameof(predicate));
            }

            if (ifTureConfig == null)
            {
                throw new ArgumentNullException("configuration");
            }

            var trueBranchBuilder = builder.New();
            // Configured now on an empty builder that shares the parent's services, before any
            // outer Build.
            ifTureConfig(trueBranchBuilder);

            PipelineBuilder? falseBranchBuilder = null;
            if (ifFalseConfig != null)
            {
                falseBranchBuilder = builder.New();
                ifFalseConfig(falseBranchBuilder);
            }

            return builder.Use(main =>
            {
                // Appending main as each branch's terminal makes branches flow back into the
                // stages registered after UseWhen.
                trueBranchBuilder.Run(main);
                falseBranchBuilder?.Run(main);

                var trueBranch = trueBranchBuilder.Build();
                var falseBranch = falseBranchBuilder?.Build();

                return context =>
                {
                    // The predicate is evaluated per call; false with no false branch goes
                    // straight to main, skipping only the true branch.
                    return predicate(context)
                        ? trueBranch(context)
                        : falseBranch != null
                            ? falseBranch(context)
                            : main(context);
                };
            });
        }
    }
}
