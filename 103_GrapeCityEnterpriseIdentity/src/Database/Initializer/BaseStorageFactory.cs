using Microsoft.Extensions.Hosting;

namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    /// <summary>
    /// Picks the seed data producer by hosting environment: Development, AzureDev, else Production.
    /// </summary>
    public abstract class BaseStorageFactory<TStorageModel> : IStorageFactory<TStorageModel> where TStorageModel : class
    {
        private readonly IHostEnvironment _environment;

        protected BaseStorageFactory(IHostEnvironment environment)
        {
            _environment = environment;
        }

        protected abstract IStorageProducer<TStorageModel> DevelopmentProducer { get; }

        protected abstract IStorageProducer<TStorageModel> AzureDevProducer { get; }

        protected abstract IStorageProducer<TStorageModel> ProductionProducer { get; }

        /// <inheritdoc />
        public IStorageProducer<TStorageModel> GetProducer()
        {
            if (_environment.IsDevelopment())
            {
                return DevelopmentProducer;
            }

            if (_environment.IsEnvironment("AzureDev"))
            {
                return AzureDevProducer;
            }

            return ProductionProducer;
        }
    }
}
