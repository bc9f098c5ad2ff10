using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services.LanguagePackageService.Validator
{
    /// <summary>
    /// Outcome of one validator or of the whole chain. Success and Error are set independently, so
    /// callers check both.
    /// </summary>
    public class ValidateResult
    {
        /// <summary>
        /// Starts an empty warning list, so validators using this form report no warnings even if
        /// they collected some.
        /// </summary>
        public ValidateResult(bool success, ValidateError? error = null)
        {
            Success = success;
            Warnings = new List<ValidateWarning>();
            Error = error;
        }

        /// <summary>
        /// Shares the given list instead of copying it, so later additions to that list show up in
        /// this result too.
        /// </summary>
        public ValidateResult(bool success, List<ValidateWarning> warnings)
        {
            Success = success;
            Warnings = warnings;
            Error = null;
        }

        public ValidateResult(bool success, List<ValidateWarning> warnings, ValidateError? error = null)
        {
            Success = success;
            Warnings = warnings;
            Error = error;
        }

        /// <summary>
        /// The result of the validation. true if the validation passed.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Error structure.
        /// </summary>
        public ValidateError? Error { get; set; }

        /// <summary>
        /// A list of warnings produced during validation.
        /// </summary>
        public List<ValidateWarning> Warnings { get; set; }
    }
}
