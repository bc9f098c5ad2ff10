using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.Enterprise.Server.Semantic.Core;

namespace GrapeCity.Enterprise.Server.Semantic.Validation.Validators
{
    /// <summary>
    /// Provides functionality to validate a semantic model content.
    /// </summary>
    internal interface ISemanticModelValidator
    {
        /// <summary>
        /// Validates the specified semantic model and returns a <see cref="ValidationResult"/> instance that
        /// represents the status of the validation after that performed.
        /// </summary>
        /// <param name="model">The semantic model.</param>
        /// <returns>A <see cref="ValidationResult"/> instance that represents the status of the validation.</returns>
        ValidationResult Validate(SemanticModel model);
    }
}
