/*
 * Declares an awaitable restart callback that takes a restart-service flag and a cancellation
 * token.
 */
namespace ServiceMonitor.delegates;

public delegate Task RestartActorSystem(bool restartService, CancellationToken cancellationToken);
