namespace Grapecity.Enterprise.Server.Services.LanguagePackageService.Validator
{
    /// <summary>
    /// validation warning may be tolerable
    /// </summary>
    public class ValidateWarning
    {
        /// <summary>
        /// Warning counterpart of ValidateError. Warnings are gathered into a result but do not by
        /// themselves make Success false.
        /// </summary>
        public ValidateWarning() { }

        public ValidateWarning(int code, string message, object? context=null) 
        {
            this.Code = code;
            this.Message = message;
            this.Context = context;
        }

        public int Code { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// a context object for the sake of extra debugging.
        /// </summary>
        public object? Context { get; set; }
    }
}
