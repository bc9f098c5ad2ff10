namespace Grapecity.Enterprise.ReportingPayloads.Worker.Export
{
    /// <summary>
    /// Exception threw when reporting worker received an error during prepare export setting.
    /// </summary>
    public abstract class ExportException : ReportingWorkerException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".export";
        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="message">
        /// Exception details.
        /// </param>
        public ExportException(string message)
           : base("An error occurred when setting up report export: " + message)
        { }
        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="message">
        /// Exception details.
        /// </param>
        /// <param name="inner">
        /// Inner exception.
        /// </param>
        public ExportException(string message, System.Exception inner)
          : base("An error occurred when setting up report export: " + message, inner)
        { }
    }

    /// <summary>
    /// Exception thrown when report parameters are invalid.
    /// </summary>
    public class InvalidParametersException : ExportException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".invalid_parameters";
        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        public InvalidParametersException()
           : base("Invalid report parameters")
        { }

    }
    /// <summary>
    /// Exception thrown when report rendering extension is unknown.
    /// </summary>
    public class UnknownRenderingExtensionException : ExportException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".unknown_rendering_ext";
        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        public UnknownRenderingExtensionException(string ext)
           : base("Unknown rendering extension " + ext)
        {
            // The extension is the only parameter, under the code
            // reporting_worker.export.unknown_rendering_ext. For "xyz" the message is "An error
            // occurred when setting up report export: Unknown rendering extension xyz". This class
            // uses the constructor without an inner exception, so a ReportingWorkerExceptionDTO
            // built from it has null InnerMessage and StackTrace.
            this.MessageParameters.Add(ext);
        }
    }
}
