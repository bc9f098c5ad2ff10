/*
 * Composes an ordered list of wrapper functions into one StageCallDelegate, in the middleware
 * style. Stages are registered either as raw wrappers through Use, or as IPipelineStage types
 * through UsePipelineService. A registered type is constructed by reflection only when Build runs,
 * and its ProcessAsync is then called through a compiled expression. Build folds the wrappers from
 * last to first over a no-op terminal, so each stage receives the following one as its
 * continuation. New returns an empty builder that shares the service provider and logger, which
 * branch pipelines rely on.
 */
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Pipelines
{
    internal class PipelineBuilder
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly ILogger _logger;
        /// <summary>
        /// Wrappers in registration order; each takes the continuation delegate and returns the
        /// delegate for its own stage.
        /// </summary>
        private readonly IList<Func<StageCallDelegate, StageCallDelegate>> _pipelineList
            = new List<Func<StageCallDelegate, StageCallDelegate>>();

        public PipelineBuilder(IServiceProvider serviceProvider, ILoggerFactory loggerFactory)
        {
            _serviceProvider = serviceProvider;
            // Falls back to a no-op logger when no factory is given, so later logging calls need
            // no null checks.
            _logger = loggerFactory?.CreateLogger<PipelineBuilder>() ?? NullLogger<PipelineBuilder>.Instance;
        }

        /// <summary>
        /// Copies only the service provider and logger; the new builder starts with no stages.
        /// </summary>
        public PipelineBuilder(PipelineBuilder builder)
        {
            _serviceProvider = builder._serviceProvider;
            _logger = builder._logger;
        }

        public int StageCount => _pipelineList.Count;

        public PipelineBuilder UsePipelineService<T>()
            where T : IPipelineStage
        {
            return UsePipelineService(typeof(T));
        }

        public PipelineBuilder UsePipelineService(Type type)
        {
            // Checked at registration, whereas the constructor and ProcessAsync checks below run
            // only when Build invokes the wrapper.
            if (!typeof(IPipelineStage).IsAssignableFrom(type))
                throw new ArgumentException($"{type.Name} does not implement the {nameof(IPipelineStage)} interface");

            _ = Use(next =>
              {
                  // Picks the constructor with the most parameters; among equal counts, reflection
                  // order decides.
                  var constructor = type.GetConstructors()
                                    .OrderByDescending(c => c.GetParameters().Length)
                                    .FirstOrDefault();
                  if (constructor == null)
                  {
                      throw new ConstructorNotFoundException()
                          .AddInfo("Type", type.FullName);
                  }

                  var constructorParameters = constructor.GetParameters();
                  // The continuation must be the first constructor argument; the others are
                  // resolved from the service provider, and an unregistered service is passed as
                  // null.
                  if (constructorParameters.Length == 0 || constructorParameters[0].ParameterType != typeof(StageCallDelegate))
                  {
                      throw new ConstructorInvalidParametersException()
                          .AddInfo("Type", type.FullName);
                  }

                  var constructorUsabelParameters = new List<object?>
                  {
                      next
                  };
                  foreach (var parameter in constructorParameters.Skip(1))
                  {
                      constructorUsabelParameters.Add(_serviceProvider.GetService(parameter.ParameterType));
                  }

                  // A new stage instance is created each time Build is called, not once per
                  // registration.
                  var instance = constructor.Invoke(constructorUsabelParameters.ToArray()) as IPipelineStage;
                  var instanceType = instance!.GetType();

                  var processAsync = BuildProcessFunc(instanceType);
                  return async context =>
                  {
                      try
                      {
                          // With Continue off, this stage does not run, and since only the stage
                          // can invoke next, the rest of the chain is skipped too.
                          if (!context.Continue) return;
                          context.Forward();

                          var token = context.Token;
                          // Checked before the stage starts, so a cancelled run begins no new
                          // work.
                          token.ThrowIfCancellationRequested();

                          // Disposed when the try block exits, logging the stage's elapsed time at
                          // Debug level.
                          using var diagnostic = new Diagnostic(_logger, instanceType.Name);
                          await processAsync(instance, context, _serviceProvider);
                      }
                      catch (OperationCanceledException ocex) when (ocex.CancellationToken == context.Token)
                      {
                          // Only cancellation tied to this context's token becomes a pipeline
                          // cancellation; any other OperationCanceledException falls to the
                          // general handler below.
                          throw new PipelineCanceledException(instanceType);
                      }
                      catch (ClusterFunctionalitiesException ex) when (ex is not NextPipelineStageException)
                      {
                          // Domain errors are wrapped once with the failing stage's type; the next
                          // handler lets an already wrapped error from an inner stage pass
                          // unchanged, so outer stages do not wrap it again.
                          throw new NextPipelineStageException(instanceType, ex);
                      }
                      catch (NextPipelineStageException)
                      {
                          throw;
                      }
                      catch (Exception ex)
                      {
                          _logger.LogError(ex, $"Pipeline service {instanceType.Name} error: {ex.Message}");
                          // Unexpected errors are logged here before wrapping, so they are logged
                          // once, at the stage where they arose.
                          throw new NextPipelineStageException(instanceType, ex);
                      }
                      finally
                      {
                          // Runs on every exit from the try block, including the early return when
                          // Continue is off.
                          context.Backward();
                      }
                  };
              });
            return this;
        }

        public PipelineBuilder Use(Func<StageCallDelegate, StageCallDelegate> func)
        {
            _pipelineList.Add(func);
            return this;
        }

        public PipelineBuilder New()
        {
            return new PipelineBuilder(this);
        }

        public StageCallDelegate Build()
        {
            // Terminal continuation given to the innermost stage; it completes at once.
            StageCallDelegate ret = (_) => Task.CompletedTask;
            // Reverse order makes the first registered stage the outermost. With A then B: B wraps
            // the terminal, A wraps B, and calling the result runs A, whose next is B.
            foreach (var pipe in _pipelineList.Reverse())
            {
                ret = pipe(ret);
            }

            return ret;
        }

        /// <summary>
        /// Compiles one typed call to ProcessAsync per stage instance, so each run avoids
        /// reflective invocation.
        /// </summary>
        private static Func<IPipelineStage, PipelineContext, IServiceProvider, Task> BuildProcessFunc(Type type)
        {
            // Process method find: "public Task ProcessAsync(...)"
            var processMethod = type.GetMethod(nameof(IPipelineStage.ProcessAsync), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (processMethod == null)
            {
                throw new ProcessMethodNotFoundException()
                    .AddInfo("Type", type.FullName);
            }

            var processMethodParameters = processMethod.GetParameters();
            var contextType = processMethodParameters.Length == 0
                                    ? null
                                    : processMethodParameters[0].ParameterType;

            // ProcessAsync must take PipelineContext or a subtype first and must return Task; its
            // further parameters are treated as services.
            if (contextType == null
                || !typeof(PipelineContext).IsAssignableFrom(contextType)
                || processMethod.ReturnType != typeof(Task))
            {
                throw new ProcessMethodInvalidParametersException()
                    .AddInfo("Type", type.FullName);
            }

            var instance = Expression.Parameter(typeof(IPipelineStage), "instance");
            var context = Expression.Parameter(typeof(PipelineContext), "context");
            var serviceProvider = Expression.Parameter(typeof(IServiceProvider), "serviceProvider");

            // The context is cast to the declared parameter type; TypeAs yields null if the
            // runtime context is not of that type.
            var processParameters = new List<Expression>
            {
                Expression.TypeAs(context, contextType)
            };

            foreach (var parameter in processMethodParameters.Skip(1))
            {
                // Each extra parameter is resolved from the passed service provider on every call,
                // not at build time.
                processParameters.Add(Expression.TypeAs(
                        Expression.Call(serviceProvider, GetService, Expression.Constant(parameter.ParameterType))
                    , parameter.ParameterType));
            }

            // instance as xxx
            var callExpr = Expression.Lambda<Func<IPipelineStage, PipelineContext, IServiceProvider, Task>>(
                Expression.Call(
                    Expression.TypeAs(instance, type),
                    processMethod,
                    processParameters),
                instance,
                context,
                serviceProvider);

            return callExpr.Compile();
        }

        /// <summary>
        /// MethodInfo for IServiceProvider.GetService(Type), used as the call target in the
        /// compiled expressions.
        /// </summary>
        private static MethodInfo GetService = typeof(IServiceProvider).GetMethod(nameof(IServiceProvider.GetService),
                    BindingFlags.Public | BindingFlags.Instance, null,
                    new Type[] { typeof(Type) }, null);

        /// <summary>
        /// Times one stage execution; the stopwatch starts only if Debug logging is enabled at
        /// construction, so otherwise no timing is done.
        /// </summary>
        private class Diagnostic : IDisposable
        {
            private bool disposedValue;
            private bool _startWatch = false;
            private readonly ILogger _logger;
            private readonly Stopwatch _sw;
            private readonly string _stage;

            public Diagnostic(ILogger logger, string stage)
            {
                _logger = logger ?? NullLogger<Diagnostic>.Instance;
                _stage = stage;

                if (_logger.IsEnabled(LogLevel.Debug))
                {
                    _sw = Stopwatch.StartNew();
                    _startWatch = true;
                }
            }

            protected virtual void Dispose(bool disposing)
            {
                if (!disposedValue)
                {
                    // Logs at most once, because _startWatch is cleared after the first report.
                    if (disposing && _startWatch)
                    {
                        _sw.Stop();
                        _startWatch = false;

                        _logger.LogDebug("[Pipeline Diagnostic] Stage {stage} takes {ms} milliseconds", _stage, _sw.ElapsedMilliseconds);
                    }

                    disposedValue = true;
                }
            }

            public void Dispose()
            {
                // 不要更改此代码。请将清理代码放入“Dispose(bool disposing)”方法中
                Dispose(disposing: true);
                GC.SuppressFinalize(this);
            }
        }

    }
}
