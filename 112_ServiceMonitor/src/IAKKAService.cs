namespace ServiceMonitor
{
    /// <summary>
    /// The monitor's actor system, which can be restarted with or without the services.
    /// </summary>
    public interface IAKKAService
    {
        Task StartAkka(bool startAllServices);

        Task RestartAkka(bool restartAllServices, CancellationToken cancellationToken);
    }
}
