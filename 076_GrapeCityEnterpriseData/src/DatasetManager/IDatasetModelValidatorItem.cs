using Microsoft.Extensions.Logging;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    /// <summary>
    /// One check that validates a dataset model context and returns a list of results.
    /// </summary>
    public interface IDatasetModelValidatorItem
    {
        List<DatasetModelValidationResult> Validate(DatasetModelValidatorContext context, ILogger logger);
    }
}
