using System.IO;
using GrapeCity.Enterprise.Server.Semantic.Core;

namespace GrapeCity.Enterprise.Server.Semantic.Validation
{
    /// <summary>
    /// Provides functionality to validate any resource content within specified stream.
    /// </summary>
    [MigrationInfo(
        releaseVersion: "ARS 12.2 release",
        solutionName: "ars9.sln",
        projectName: "Validation",
        fileName: "IResourceValidator.cs")]
    public interface IResourceValidator
    {
        /// <summary>
        /// Validates resource under specified stream and returns a <see cref="ValidationResult"/> instance that
        /// represents the status of the validation after that performed.
        /// </summary>
        /// <param name="stream">The <see cref="Stream"/> object which contains a resource content.</param>
        /// <returns>A <see cref="ValidationResult"/> instance that represents the status of the validation.</returns>
        ValidationResult Validate(Stream stream);
    }
}
