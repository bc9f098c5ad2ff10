using System;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    /// <summary>
    /// Gives a default dataset validator, or builds one from a chain of validator registrations.
    /// </summary>
    public interface IDatasetModelValidatorFactory
    {
        IValidateDataset Default { get; }

        IValidateDataset Build(Func<IAddValidator, IAddValidator> contextBuilder);
    }
}
