/*
 * Carries the services and run-specific values one deployment needs, passed to its task as a
 * single object. Every value is fixed in the constructor and exposed through getter-only
 * properties, so the context cannot be changed after it is created. The constructor throws
 * ArgumentNullException for each reference argument except the message sender provider.
 */
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Services.Message;
using Microsoft.AspNetCore.DataProtection;
using System;

namespace Grapecity.Enterprise.Server.Scheduler.Execution
{
    // Shared data for each task
    // Every deployment gets one
    internal class DeploymentContext
    {
        // Provides access to API of Scheduler module
        public IWorkerJobService WorkerJobService { get; }
        // Provides access to local store
        public ILocalStoreService LocalStoreService { get; }
        // Provides access to app services
        public IServiceProvider ServiceProvider { get; }
        public IDataProtector Protector { get; }
        public IConfigurationService Configuration { get; }
        public IMessageSenderProvider MessageSenderProvider { get; }
        /// <summary>
        /// A delegate rather than a string, so the title is produced only when a consumer invokes
        /// it, and again on each invocation.
        /// </summary>
        public Func<string> GetDocumentTitle { get; }
        public Uri PortalUri { get; }
        /// <summary>
        /// Stored as given: a DateTime cannot be null, and its Kind is not converted here.
        /// </summary>
        public DateTime ExecutionTime { get; }
        public string AuthToken { get; }

        public DeploymentContext(
            IWorkerJobService workerJobService,
            ILocalStoreService localStoreService,
            IServiceProvider serviceProvider,
            IDataProtector protector,
            IConfigurationService configuration,
            IMessageSenderProvider msgSenderProvider,
            Func<string> getDocumentTitle,
            Uri portalUri,
            DateTime executionTime,
            string authToken)
        {
            WorkerJobService = workerJobService ?? throw new ArgumentNullException(nameof(workerJobService));
            LocalStoreService = localStoreService ?? throw new ArgumentNullException(nameof(localStoreService));
            ServiceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
            Protector = protector ?? throw new ArgumentNullException(nameof(protector));
            Configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            // The only reference argument that is not null-checked, so MessageSenderProvider may
            // be null and readers must allow for that.
            MessageSenderProvider = msgSenderProvider;
            GetDocumentTitle = getDocumentTitle ?? throw new ArgumentNullException(nameof(getDocumentTitle));
            PortalUri = portalUri ?? throw new ArgumentNullException(nameof(portalUri));
            ExecutionTime = executionTime;
            AuthToken = authToken ?? throw new ArgumentNullException(nameof(authToken));
        }
    }
}
