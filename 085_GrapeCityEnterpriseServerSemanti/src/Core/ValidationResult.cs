using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts;

namespace GrapeCity.Enterprise.Server.Semantic.Core
{
    /// <summary>
    /// Describes a single error or warning: its code, message parameters and severity.
    /// </summary>
    [Serializable]
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "Core", "ValidationResult.cs")]
    public sealed class ErrorInfo
    {
        /// <summary>
        /// See <see cref="ErrorCodes"/> class.
        /// </summary>
        public string ErrorCode { get; private set; }
        /// <summary>
        /// The parameters that will be substituted in the error message.
        /// </summary>
        public object[] Parameters { get; private set; }
        /// <summary>
        /// Indicates whether the error is fatal or not.
        /// </summary>
        public bool IsFatal { get; private set; }

        /// <summary>
        /// ErrorInfo constructor.
        /// </summary>
        /// <param name="errorCode">An error code (see <see cref="ErrorCodes"/>).</param>
        /// <param name="parameters">An array of string parameters which can be substituted in the error message.</param>
        /// <param name="isFatal">A boolean flag specifying whether the error is fatal.</param>
        public ErrorInfo(string errorCode, object[] parameters, bool isFatal)
        {
            // Parameters are stored unformatted and may be null, for example when an error was
            // added with no arguments.
            ErrorCode = errorCode;
            Parameters = parameters;
            IsFatal = isFatal;
        }
    }

    /// <summary>
    /// Contains the validation result returned by the validator object.
    /// The class provides methods for creating new, merging (MergeWith), cloning, checking errors (HasFatalErrors property).
    /// </summary>
    [Serializable]
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "Core", "ValidationResult.cs")]
    public sealed class ValidationResult
    {
        /// Warnings found.
        private readonly List<string> _warnings = new List<string>();
        /// Errors found.
        private readonly List<string> _errors = new List<string>();
        /// Errors info found.
        private readonly List<ErrorInfo> _errorsInfo = new List<ErrorInfo>();

        /// <summary>
        /// Empty object (no warnings/errors, no fatal errors).
        /// </summary>
        public static ValidationResult Success
        {
            // A new instance on every access, so callers that add to it never affect anyone else.
            get { return new ValidationResult(); }
        }

        /// <summary>
        /// List of warnings found.
        /// </summary>
        public List<string> Warnings { get { return _warnings; } }

        /// <summary>
        /// List of errors found.
        /// </summary>
        public List<string> Errors { get { return _errors; } }

        /// <summary>
        /// True if the validator has found critical errors (fatal errors).
        /// </summary>
        public bool HasFatalErrors { get; set; }

        /// <summary>
        /// List of errors info, contains info (ErrorCode and Parameters) about appropriate Error.
        /// </summary>
        public List<ErrorInfo> ErrorsInfo { get { return _errorsInfo; } }

        /// <summary>
        /// Merges current and given results using logic OR for fatal errors.
        /// </summary>
        public void MergeWith(ValidationResult result)
        {
            // Appends the other result's items after this one's in their original order. Fatal
            // state is OR-ed, so true is never cleared. A null result throws.
            _errors.AddRange(result.Errors);
            _warnings.AddRange(result.Warnings);
            _errorsInfo.AddRange(result.ErrorsInfo);
            HasFatalErrors |= result.HasFatalErrors;
        }

        /// <summary>
        /// Adds error to the result.
        /// </summary>
        /// <param name="error">Error message.</param>
        /// <param name="errorCode">An error code identifying the error.</param>
        /// <param name="parameters">An optional array of string parameters which will be used in the error message formatting.</param>
        public void AddError(string error, string errorCode, params object[] parameters)
        {
            // Formatting happens only when parameters are given. Without them, braces in the text
            // are kept as written.
            if (parameters != null && parameters.Length != 0)
                error = string.Format(error, parameters);
            Errors.Add(error);
            // The ErrorInfo is marked fatal and keeps the unformatted parameters. The
            // HasFatalErrors flag is left as it is.
            ErrorsInfo.Add(new ErrorInfo(errorCode, parameters, true));
        }

        /// <summary>
        /// Adds warning to the result.
        /// </summary>
        /// <param name="warning">Warning message.</param>
        /// <param name="warningCode">A warning code identifying the warning.</param>
        /// <param name="parameters">An optional array of string parameters which will be used in the error message formatting.</param>
        public void AddWarning(string warning, string warningCode, params object[] parameters)
        {
            // Same formatting rule as AddError, but the ErrorInfo is marked non-fatal.
            if (parameters != null && parameters.Length != 0)
                warning = string.Format(warning, parameters);
            Warnings.Add(warning);
            ErrorsInfo.Add(new ErrorInfo(warningCode, parameters, false));
        }

        /// <summary>
        /// Creates new object with copy of underlying lists & flags.
        /// </summary>
        public ValidationResult Clone()
        {
            // The copy has its own lists but shares the ErrorInfo objects. Those cannot be changed
            // from outside, so sharing them is harmless.
            ValidationResult result = new ValidationResult();
            result._errors.AddRange(_errors);
            result._warnings.AddRange(_warnings);
            result._errorsInfo.AddRange(_errorsInfo);
            result.HasFatalErrors = HasFatalErrors;
            return result;
        }

        /// <summary>
        /// Creates a failing validation result.
        /// </summary>
        /// <param name="messages">An array of error messages.</param>
        public static ValidationResult FatalError(params string[] messages)
        {
            // Adds messages only, with no ErrorInfo entries, so ErrorsInfo stays empty.
            ValidationResult result = new ValidationResult { HasFatalErrors = true };
            result.Errors.AddRange(messages);
            return result;
        }

        /// <summary>
        /// Creates a failing validation result.
        /// </summary>
        /// <param name="resourceManager">ResourceManager object containing translations for the error messages.</param>
        /// <param name="errorCode">An error key that should be retrieved from the resource manager.</param>
        /// <param name="parameters">An array of parameters that will be substituted in the error message.</param>
        public static ValidationResult FatalError(ResourceManager resourceManager, string errorCode, params object[] parameters)
        {
            // The error code doubles as the resource key. A key with no resource yields a null
            // message, which is then passed on to formatting.
            return FatalError(resourceManager.GetString(errorCode), errorCode, parameters);
        }

        /// <summary>
        /// Creates a failing validation result.
        /// </summary>
        /// <param name="message">An error message.</param>
        /// <param name="errorCode">An error key.</param>
        /// <param name="parameters">An array of parameters that will be substituted in the error message.</param>
        public static ValidationResult FatalError(string message, string errorCode, params object[] parameters)
        {
            // The message always goes through string.Format, even with no parameters. Literal
            // braces must be doubled, and a placeholder without an argument throws.
            ValidationResult result = new ValidationResult()
            {
                HasFatalErrors = true,
                Errors = { string.Format(message, parameters) },
                ErrorsInfo = { new ErrorInfo(errorCode, parameters, true) }
            };
            return result;
        }

        #region Migration from .NET

        /// <summary>
        /// Converts the <see cref="ValidationResult"/> into a collection of messages which can be displayed in the UI.
        /// </summary>
        /// <returns>The list of attention messages.</returns>
        [MigrationInfo("ARS 12.2 release", "ars9.sln", "Management", "DeploymentHelper.cs")]
        public IEnumerable<Message> ToMessages()
        {
            // Errors come before warnings, each list in insertion order.
            Func<MessageType, Func<string, Message>> createMessage = messageType =>
                text => new Message { Text = text, MessageType = messageType };
            return Errors.Select(createMessage(MessageType.Error))
                .Concat(Warnings.Select(createMessage(MessageType.Warning)));
        }

        #endregion
    }

    /// <summary>
    /// An exception representing a failed validation.
    /// This exception class provides access to a ValidationResult which indicates validation errors.
    /// </summary>
    /// <seealso cref="ValidationResult"/>
    /// <seealso cref="ValidationResult.FatalError(string[])"/>
    [Serializable]
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "Core", "ValidationResult.cs")]
    public sealed class ValidationException : Exception
    {
        /// <summary>
        /// Constuctor.
        /// </summary>
        /// <param name="validationResult">The ValidationResult indicating validation errors.</param>
        public ValidationException(ValidationResult validationResult)
            : base(string.Join(@"\n", validationResult.Errors))
        {
            // The given result is kept as is, and the exception message is built from its Errors.
            Result = validationResult;
        }

        /// <summary>
        /// Constuctor.
        /// </summary>
        /// <param name="message">Exception message indicating validation error.</param>
        public ValidationException(string message)
            : base(message)
        {
            // Wraps the single message as a fatal result with no error code.
            Result = ValidationResult.FatalError(message);
        }

        /// <summary>
        /// Gets the ValidationResult inidcating validation errors.
        /// </summary>
        public ValidationResult Result { get; private set; }
    }
}
