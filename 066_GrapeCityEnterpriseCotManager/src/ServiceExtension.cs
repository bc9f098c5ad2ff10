using System;
using Belrovan.CotManager.Facade;
using GrapeCity.Enterprise.CotManager.Abstractions;
using GrapeCity.Enterprise.CotManager.Internal.Servicing;
using GrapeCity.Enterprise.CotManager.InternalServices;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.CotManager
{
    public static class ServiceExtension
    {
        /// <summary>
        /// Adds COT management to the specified System.IServiceCollection.
        /// COT: Columnar Oriented Transmission. The very base interface to manage
        /// database entity, upload and append data. The class extracted from
        /// CotDbManager can be compatible with the functionalities from COT.
        /// </summary>
        /// <param name="services"> The System.IServiceCollection to add services to.</param>
        /// <param name="tempDataFileDirectory">
        /// The directory path to store generated temporary data files.
        /// By default, current runtime user's profile directory will be used. For example,
        /// /home/{user_name}/COTTempData for non-Windows platform or C:\\Users\\{user_name}\\COTTempData
        /// for Windows platform. In case current runtime user do not have enough privilege to
        /// the generated temporary data file directory, you should config a writable directory
        /// here explicitly to workaround.
        /// </param>
        /// <param name="maxRetryTimeOnConcurrency">
        /// Max retry time when concurrency exception occurs when creating data table.
        /// The default value is 10. When there are many threads create tables with differents
        /// definitions and if concurrency exception occurs you can adjust this value to a higher.
        /// However, generally it is not a good idea to create tables with differents
        /// definitions exceptionally.
        /// </param> 
        /// <param name="tempDataFileProcessor">
        /// The processor for generated temporary data files.
        /// You can specify a implementation.</param>
        /// <param name="cudSQLRedirector">
        /// The redirector for create/update/delete SQLs. By default it redirects SQLs to MonetDb.
        /// You can specify a implemantation to redirect these SQLs to customized places.
        /// </param>
        /// <param name="writeFileBufferSize">
        /// The buffer size to transfer/write the temporary data file.
        /// Default is 8MB (8 * 1024 * 1024). Decrease the value to ease memory presure.
        /// </param>
        /// <returns>returns the System.IServiceCollection parameter.</returns>
        public static IServiceCollection AddCotManager(this IServiceCollection services,
            Func<IServiceProvider, string?>? tempDataFileDirectory = null,
            Func<IServiceProvider, int>? maxRetryTimeOnConcurrency = null, 
            Func<IServiceProvider, ITempDataFileProcessor>? tempDataFileProcessor = null,
            Func<IServiceProvider, ICUDSQLRedirector>? cudSQLRedirector = null, 
            Func<IServiceProvider, int>? writeFileBufferSize = null)
        {
            // Defaults: 10 retries on concurrency and an 8 MB buffer (8 * 1024 * 1024 = 8,388,608
            // bytes). A null directory is passed on as is. Every service is a singleton, so
            // options are read once, on first resolution.
            return services.AddSingleton<ICotManagerConf>(provider => new CotManagerConf(tempDataFileDirectory?.Invoke(provider), maxRetryTimeOnConcurrency?.Invoke(provider) ?? 10, writeFileBufferSize?.Invoke(provider)?? 8 * 1024 * 1024))
                .AddSingleton<ITempDirectoryProvider, TempDirectoryProvider>()
                .AddSingleton<IInputFileGenerator, InputFileGenerator>()
                .AddSingleton<IColumnWriterFactory, ColumnWriterFactory>()
                .AddSingleton<MonetDbSqlBuilder>()
                .AddSingleton<ICotDbManager, Internal.Servicing.CotManagerImpl>()
                .AddSingleton<ITempDataFileProcessor>(svc => tempDataFileProcessor?.Invoke(svc) ?? new DefaultTempDataFileProcessor(svc))
                .AddSingleton<ICUDSQLRedirector>(svc => cudSQLRedirector?.Invoke(svc) ?? new DefaultCUDSqlRedirector(svc.GetService<ILoggerFactory>(), svc.GetRequiredService<IMonetDbClusterClient>()))
                .AddSingleton<IMonetDbClusterAdapter, MonetDbClusterAdapterImpl>()
                ;
        }
    }
}
