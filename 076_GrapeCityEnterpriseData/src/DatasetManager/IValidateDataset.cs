using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    /// <summary>
    /// Validates a dataset model context and returns a list of results.
    /// </summary>
    public interface IValidateDataset
    {
        List<DatasetModelValidationResult> Validate(DatasetModelValidatorContext context);
    }
}
