/*
 * Registers a singleton factory that builds validator chains. Each chain is a list of validator
 * items, run in the order they were added, against one DatasetModelValidatorContext. Results are
 * gathered across items until the first non-warning result, which ends the run. Default builds the
 * standard six-item chain, and Build lets a caller add its own items to an empty chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.Abstraction;
using static GrapeCity.Enterprise.Data.DatasetManager.DatasetModelValidators;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;


namespace GrapeCity.Enterprise.Data.DatasetManager
{
    public static class DatasetModelValidatorServiceExtension
    {
        public static IServiceCollection AddDatasetModelValidator(this IServiceCollection services)
        {
            return services.AddSingleton<IDatasetModelValidatorFactory, DatasetModelValidatorFactory>();
        }


        class DatasetModelValidatorFactory : IDatasetModelValidatorFactory
        {
            private readonly ILoggerFactory _loggerFactory;

            public DatasetModelValidatorFactory(ILoggerFactory loggerFactory)
            {
                _loggerFactory = loggerFactory;
            }
            /// <summary>
            /// A new chain is built on every read. Order matters, because a blocking error from an
            /// earlier item stops all later items from running.
            /// </summary>
            public IValidateDataset Default
            {
                get => new DatasetModelValidator(_loggerFactory)
                    .AddValidationItem<CheckGeneralValidator>()
                    .AddValidationItem<CheckFieldReferencesValidator>()
                    .AddValidationItem<CheckParametersValidator>()
                    .AddValidationItem<CheckFilterConditionsValidator>()
                    .AddValidationItem<CheckRuntimeResultValidator>()
                    .AddValidationItem<CheckIncrementalUpdateDatasetValidator>() as IValidateDataset;
            }

            public IValidateDataset Build(Func<IAddValidator, IAddValidator> contextBuilder)
            {
                // The callback receives an empty chain; if it returns an object that does not
                // implement IValidateDataset, the as cast yields null.
                var vsc = contextBuilder(new DatasetModelValidator(_loggerFactory));
                return vsc as IValidateDataset;
            }

            /// <summary>
            /// Holds one added item together with its optional run condition and a logger named for
            /// the item's type.
            /// </summary>
            class PreparedValidator
            {
                public IDatasetModelValidatorItem ValidatorItem;
                public Predicate<DatasetModelValidatorContext> Condition;
                public ILogger Logger;
            }

            class DatasetModelValidator : IAddValidator, IValidateDataset
            {

                private readonly ILoggerFactory _loggerFactory;
                private readonly ILogger<DatasetModelValidator> _logger;
                private List<PreparedValidator> _validators = new List<PreparedValidator>();
                public DatasetModelValidator(ILoggerFactory loggerFactory)
                {
                    _loggerFactory = loggerFactory;
                    // Loggers stay null when no factory is supplied, and items then receive that
                    // null logger.
                    _logger = _loggerFactory?.CreateLogger<DatasetModelValidator>();
                }

                public IAddValidator AddValidationItem<TValidatorItem>(Predicate<DatasetModelValidatorContext> condition = null) where TValidatorItem : IDatasetModelValidatorItem, new()
                {
                    // The item is created once here, and the same instance is reused by every
                    // Validate call on this chain.
                    _validators.Add(new PreparedValidator { ValidatorItem = new TValidatorItem(), Condition = condition, Logger = _loggerFactory?.CreateLogger<TValidatorItem>() });
                    return this;
                }


                public List<DatasetModelValidationResult> Validate(DatasetModelValidatorContext context)
                {
                    List<DatasetModelValidationResult> results = new List<DatasetModelValidationResult>();

                    foreach (var validator in _validators)
                    {
                        // A null condition means the item always runs; otherwise it runs only when
                        // the condition returns true for this context.
                        if (validator.Condition == null || (validator.Condition != null && validator.Condition(context)))
                        {
                            var result = validator.ValidatorItem.Validate(context, validator.Logger);
                            if (result != null && result.Any())
                            {
                                foreach (var item in result)
                                {
                                    results.Add(item);
                                    // Warnings accumulate, but the first error returns at once. If
                                    // an item yields [warning W, error E1, error E2], the result
                                    // is [W, E1] and no later item runs.
                                    if (!item.IsWarning)
                                        return results;
                                }
                            }

                        }

                    }
                    return results;
                }

            }
        }
    }

}
