namespace Grapecity.Enterprise.ReportingPayloads.Worker.Report
{
    /// <summary>
    /// Base exception threw when reporting worker could not get report info.
    /// </summary>
    public abstract class ReportException : ReportingWorkerException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".report";
        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="message">
        /// Exception details.
        /// </param>
        /// <param name="inner">
        /// Inner exception.
        /// </param>
        public ReportException(string message, System.Exception inner)
           : base("An error occurred when getting report info: " + message, inner)
        {
        }
    }

    /// <summary>
    /// Exception threw when reporting worker could not get report info with unknown reason.
    /// </summary>
    public class UnknownReportException : ReportException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".unknown";
        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="inner">
        /// Inner exception.
        /// </param>
        public UnknownReportException(System.Exception inner)
           : base("An unknown error occurred when getting report info", inner)
        {
        }
    }
    /// <summary>
    /// Exception threw when reporting worker detected cyclic parameter references.
    /// </summary>
    public class CyclicParameterReferencesException : ReportException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".cyclic_parameter_references";
        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="inner">
        /// Inner exception.
        /// </param>
        public CyclicParameterReferencesException(System.Exception inner)
           : base("Cyclic report parameter references detected", inner)
        {
        }
    }
}
