/*
 * Describes why a validation step failed, with a numeric code, a message and optional context. The
 * parameterless constructor leaves ErrorCode at 0 and Message null.
 */
namespace Grapecity.Enterprise.Server.Services.LanguagePackageService.Validator
{
    public class ValidateError
    {
        public ValidateError() { }

        public ValidateError(int code, string message, object? context = null)
        {
            this.ErrorCode = code;
            this.Message = message;
            this.Context = context;
        }

        public int ErrorCode { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// a context object for the sake of extra debugging.
        /// </summary>
        public object? Context { get; set; }
    }

}
