/*
 * Runs an Akka actor system that joins the primary node's cluster as a cluster client, starting
 * when the host starts and terminating when it stops. StartAkka reads the primary node's host and
 * port and builds the actor configuration through GetConfig. If any of these is missing, it logs a
 * warning and leaves ActorSys null. ActorSys is the state shared by every member: GetActorSystem
 * hands it to other services, and Restart terminates it, clears it and builds a fresh one. Start
 * and stop errors are logged rather than thrown, so the host keeps running without node
 * communication.
 */
using Akka.Actor;
using Akka.Cluster.Tools.Client;
using Akka.Configuration;
using Akka.Configuration.Hocon;
using System;
using System.Collections.Immutable;
using System.Configuration;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Server
{
	//访问AKKA都主应用
	class AkkaBackgroundService : IHostedService, IActorSystemService
	{
		private IServiceProvider ServiceProvider;
		/// <summary>
		/// Null until a start succeeds and again after Restart clears it, so callers of
		/// GetActorSystem can receive null.
		/// </summary>
		private ActorSystem ActorSys;
		private readonly ILogger _logger;

		public AkkaBackgroundService(IServiceProvider serviceProvider, ILogger<AkkaBackgroundService> logger)
		{
			ServiceProvider = serviceProvider;
			_logger = logger;
		}
		public Task StartAsync(CancellationToken cancellationToken)
		{
			StartAkka();
			return Task.CompletedTask;
		}

		private async Task StopAkka()
		{
			try
			{
				if (ActorSys != null)
				{
					// ActorSys is not cleared here, so after Stop or StopAsync GetActorSystem
					// still returns the terminated system.
					await ActorSys.Terminate();
				}
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, $"StopAkka in server.");
			}

		}

		private void StartAkka()
		{
			try
			{
				var configuration = ServiceProvider.GetRequiredService<IConfiguration>();
				var primaryHost = configuration["Cluster:PrimaryNode:Host"];
				var primaryPort = configuration["Cluster:PrimaryNode:Port"];
				var config = GetConfig();

				// A missing local Cluster:Host or Cluster:Port also lands here, because GetConfig
				// then returns null.
				if (string.IsNullOrEmpty(primaryHost) || string.IsNullOrEmpty(primaryPort) || config == null)
				{
					_logger.LogWarning("Skipped starting node communication service: Host and/or port is empty");
					return;
				}

				var system = ActorSystem.Create("client-system", config);
				// The cluster client reaches the primary node through its receptionist on the
				// "GrapecityCyravex" system.
				var contact = system.ActorOf(ClusterClient.Props(
					ClusterClientSettings.Create(system)
						.WithInitialContacts(ImmutableHashSet
							.Create(ActorPath.Parse($"akka.tcp://GrapecityCyravex@{primaryHost}:{primaryPort}/system/receptionist")))), "client");

				ActorSys = system;
				_logger.LogInformation("Node communication service initialized.");
			}
			catch (Exception e)
			{
				_logger.LogError(e, "Failed to start");
			}
		}

		private Config GetConfig()
		{
			var configuration = ServiceProvider.GetRequiredService<IConfiguration>();
			var host = configuration["Cluster:Host"];
			var port = configuration["Cluster:Port"];
			// When unset, the defaults are a 3 s heartbeat, a 10 s acceptable pause and a
			// threshold of 12.0. The values are pasted into HOCON text and " s" is appended to the
			// first two, so they must be bare numbers.
			var heartbeatInterval = configuration["Cluster:HeartbeatInterval"] ?? "3";
			var acceptableHeartbeatPause = configuration["Cluster:AcceptableHeartbeatPause"] ?? "10";
			var threshold = configuration["Cluster:Threshold"] ?? "12.0";

			if (string.IsNullOrEmpty(host) || string.IsNullOrEmpty(port))
			{
				return null;
			}

			// The base settings come from the "akka" section of the .NET application configuration
			// file.
			var akkaSection = (AkkaConfigurationSection)System.Configuration.ConfigurationManager.GetSection("akka");
			var akkaConfig = akkaSection.AkkaConfig;

			// The parsed keys win over the base section, because WithFallback only supplies keys
			// that the parsed text lacks.
			return ConfigurationFactory.ParseString($@"akka.remote.dot-netty.tcp.hostname = {host}
						akka.remote.dot-netty.tcp.port = {port}
						akka.remote.watch-failure-detector.heartbeat-interval = {heartbeatInterval} s
						akka.remote.watch-failure-detector.acceptable-heartbeat-pause = {acceptableHeartbeatPause} s
						akka.remote.watch-failure-detector.threshold = {threshold}").WithFallback(akkaConfig);

		}


		public async Task StopAsync(CancellationToken cancellationToken)
		{
			_logger.LogInformation("start stopping server akka...");
			await StopAkka();
			_logger.LogInformation("finish stopping server akka...");
		}

		public ActorSystem GetActorSystem()
		{
			return ActorSys;
		}

		public void Restart()
		{
			// StopAkka is waited on, so StartAkka begins only after the old system has finished
			// terminating.
			StopAkka().GetAwaiter().GetResult();
			// Cleared before restarting so that, if StartAkka skips or fails, GetActorSystem
			// returns null rather than the terminated system.
			ActorSys = null;
			StartAkka();
		}

		public void Stop()
		{
			StopAkka();
		}
	}
}
