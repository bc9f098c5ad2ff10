namespace Grapecity.Enterprise.ReportingPayloads.Worker.Rendering
{
    /// <summary>
    /// Exception thrown during task initialization stage (preparing report data before rendering)
    /// </summary>
    public abstract class TaskInitStageException : ReportingWorkerException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".task_init";

        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="message">
        /// Exception details.
        /// </param>
        public TaskInitStageException(string message)
           : base(message)
        {
        }

        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="message">
        /// Exception details.
        /// </param>
        /// <param name="inner">
        /// Inner exception.
        /// </param>
        public TaskInitStageException(string message, System.Exception inner)
           : base("An error occurred during task initialization: " + message, inner)
        {

        }
    }
    /// <summary>
    /// Exception threw when more detail reason of abstract message can't not be detected.
    /// </summary>
    public class UnknownInitException : TaskInitStageException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".unknown";
        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="inner">
        /// Inner exception.
        /// </param>
        public UnknownInitException(System.Exception inner)
           : base("An unknown error occurred during worker task execution", inner)
        {
        }
    }

    /// <summary>
    /// Exception thrown when subreport's file can't not be found.
    /// </summary>
    public class FileNotFoundException : TaskInitStageException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".file_not_found";
        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="file">
        /// Subreport's file.
        /// </param>
        /// <param name="inner">
        /// Inner exception.
        /// </param>
        public FileNotFoundException(string file, System.Exception inner)
           : base("File " + file + " not found", inner)
        {
            // The file name is the first and only message parameter, so the full code
            // reporting_worker.task_init.file_not_found arrives with it. Inside this namespace the
            // class name hides System.IO.FileNotFoundException, so catching the IO exception here
            // needs its full name.
            this.MessageParameters.Add(file);
        }
    }

    /// <summary>
    /// Exception thrown when subreport's file can't not be loaded.
    /// </summary>
    public class UnableToLoadFileException : TaskInitStageException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".unable_to_load_file";
        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="file">
        /// Subreport's file path.
        /// </param>
        /// <param name="inner">
        /// Inner exception.
        /// </param>
        public UnableToLoadFileException(string file, System.Exception inner)
           : base("Unable to load file " + file, inner)
        {
            // This uses the same single-parameter layout as the not-found case, under the code
            // reporting_worker.task_init.unable_to_load_file. A null file still adds an entry, and
            // the message then ends after "Unable to load file ", because string concatenation
            // treats null as empty.
            this.MessageParameters.Add(file);
        }
    }

    /// <summary>
    /// Exception thrown when fail check task during triggering.
    /// </summary>
    public abstract class FailCheckException : ReportingWorkerException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".fail_check";

        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="message">
        /// Exception details.
        /// </param>
        public FailCheckException(string message)
           : base("An error occurred during report fail check procedure: " + message)
        { }

        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="message">
        /// Exception details.
        /// </param>
        /// <param name="inner">
        /// Inner exception.
        /// </param>
        public FailCheckException(string message, System.Exception inner)
           : base("An error occurred during report fail check procedure: " + message, inner)
        { }
    }
    /// <summary>
    /// Exception thrown when report parameter are invalid.
    /// </summary>
    public class InvalidParametersException : FailCheckException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".invalid_parameters";
        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        public InvalidParametersException()
           : base("Invalid report parameters")
        { }
    }
    /// <summary>
    /// Exception thrown when no dataset is included in report.
    /// </summary>
    public class NoDataSetException : FailCheckException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".no_dataset";
        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="inner">
        /// Inner exception.
        /// </param>
        public NoDataSetException(System.Exception inner)
           : base("Dataset not specified", inner)
        { }
    }
    /// <summary>
    /// Exception thrown when cached data source is unavailable.
    /// </summary>
    public class UnavailableCacheDataSetException : FailCheckException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".unavailable_cache_dataset";
        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="inner">
        /// Inner exception.
        /// </param>
        /// <param name="name">
        /// Data source name.
        /// </param>
        public UnavailableCacheDataSetException(System.Exception inner, string name)
           : base("Cache of cached dataset '" + name + "' is unavailable", inner)
        {
            // The code is reporting_worker.fail_check.unavailable_cache_dataset. Fail-check
            // exceptions derive straight from the worker base, so no task_init segment appears.
            // The name is also quoted in the message, so the text and the parameter always carry
            // the same value.
            this.MessageParameters.Add(name);
        }
    }
    /// <summary>
    /// Exception thrown when specific data source is unavailable.
    /// </summary>
    public class UnavailableDatasourceException : FailCheckException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".datasource_is_unavailable";
        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="inner">
        /// Inner exception.
        /// </param>
        /// <param name="dataSourceId">
        /// Data source ID.
        /// </param>
        public UnavailableDatasourceException(System.Exception inner, string dataSourceId)
           : base("The data source " + dataSourceId + " referenced by the semantic model is unavailable.", inner)
        {
            // The ID itself is the parameter, so whoever formats
            // reporting_worker.fail_check.datasource_is_unavailable receives exactly what appears
            // in the message. The code segment is datasource_is_unavailable, which does not follow
            // the class name, so consumers must key on the string rather than the type.
            this.MessageParameters.Add(dataSourceId);
        }
    }
    /// <summary>
    /// Exception thrown when report item's subreport id is not specified.
    /// </summary>
    public class SubreportNotSpecifiedException : FailCheckException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".subreport_not_specified";
        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="inner">
        /// Inner exception.
        /// </param>
        /// <param name="subreport">
        /// Report item name.
        /// </param>
        public SubreportNotSpecifiedException(System.Exception inner, string subreport)
           : base("Subreport name is not specified for a subreport report item " + subreport, inner)
        {
            // The parameter is the report item's name, because the subreport name is the thing
            // missing. The code is reporting_worker.fail_check.subreport_not_specified. A null
            // name is added as a null entry, and the DTO later copies it as a null array element.
            this.MessageParameters.Add(subreport);
        }
    }
    /// <summary>
    /// Exception thrown when the data source {0} could not be found.
    /// </summary>
    public class DataNotFoundException : FailCheckException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".data_not_found";
        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="dataType">
        /// Data type.
        /// </param>
        /// <param name="dataName">
        /// Data name.
        /// </param>
        /// <param name="inner">
        /// Inner exception.
        /// </param>
        public DataNotFoundException(string dataType, string dataName, System.Exception inner)
           : base($"Specified {dataType} document with id '{dataName}' not found", inner)
        {
            // Parameters are positional: index 0 is the type and index 1 the name, in the same
            // order as in the message text. Keep this order together with the next line, because
            // any consumer reading MessageParameters by index depends on it.
            this.MessageParameters.Add(dataType);
            // This is the second parameter, at index 1. For example, type "dataset" and name
            // "Sales" give ["dataset", "Sales"] and the message "An error occurred during report
            // fail check procedure: Specified dataset document with id 'Sales' not found".
            this.MessageParameters.Add(dataName);
        }
    }
    /// <summary>
    /// Exception thrown when the data source {0} inaccessible due to insufficient permissions.
    /// </summary>
    public class DataNotAllowedException : FailCheckException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".data_not_allowed";
        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="dataType">
        /// Data type.
        /// </param>
        /// <param name="dataName">
        /// Data name.
        /// </param>
        /// <param name="inner">
        /// Inner exception.
        /// </param>
        public DataNotAllowedException(string dataType, string dataName, System.Exception inner)
           : base($"Specified {dataType} '{dataName}' inaccessible due to insufficient permissions", inner)
        {
            // This uses the same two-parameter layout as DataNotFoundException, with the type at
            // index 0 and the name at index 1, so one positional template shape fits both. Only
            // the code segment differs: data_not_allowed instead of data_not_found.
            this.MessageParameters.Add(dataType);
            // Example: type "dataset" and name "Sales" give "An error occurred during report fail
            // check procedure: Specified dataset 'Sales' inaccessible due to insufficient
            // permissions", with the parameters in the same order as for not-found.
            this.MessageParameters.Add(dataName);
        }
    }
    /// <summary>
    /// Exception thrown when specified data is inaccessible.
    /// </summary>
    public class DataUnknownException : FailCheckException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".data_unknown";
        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="inner">
        /// Inner exception.
        /// </param>
        public DataUnknownException(System.Exception inner)
           : base("Specified data inaccessible: " + inner.Message, inner)
        {
            // The inner message is appended to the text and also stored as the only parameter.
            // inner is dereferenced in the base-call argument, so a null inner throws
            // NullReferenceException before this line runs. Callers must always pass the causing
            // exception.
            this.MessageParameters.Add(inner.Message);
        }
    }
    /// <summary>
    /// Exception thrown when report has been empty.
    /// </summary>
    public class EmptyReportFailCheckException : FailCheckException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".empty_report";
        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        public EmptyReportFailCheckException()
           : base("Rendering of empty report was skipped")
        {
        }
    }
    /// <summary>
    /// Exception thrown when worker received unknown error during report rendering.
    /// </summary>
    public class UnknownFailCheckException : FailCheckException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".unknown";

        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="inner">
        /// Inner exception.
        /// </param>
        public UnknownFailCheckException(System.Exception inner)
           : base("An unknown error occurred during worker task execution", inner)
        {
        }
    }
    /// <summary>
    /// Exception thrown when worker can't not read from internal document api (like execution limit api.)
    /// </summary>
    public class InternalDocumentApiFailCheckException : FailCheckException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".internal_document_api";

        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="errorCode">
        /// Error code.
        /// </param>
        /// <param name="errorMessage">
        /// Error message.
        /// </param>
        /// <param name="context">
        /// Context.
        /// </param>
        /// <param name="inner">
        /// Inner exception.
        /// </param>
        public InternalDocumentApiFailCheckException(string errorCode, string errorMessage, System.Collections.Generic.Dictionary<string, string> context, System.Exception inner)
           : base(errorMessage, inner)
        {
        }
        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="errorMessage">
        /// Error message.
        /// </param>
        /// <param name="inner">
        /// Inner exception.
        /// </param>
        public InternalDocumentApiFailCheckException(string errorMessage, System.Exception inner)
           : base(errorMessage, inner)
        {
        }
    }
    /// <summary>
    /// Base exception threw when reporting worker reporting rendering failed.
    /// </summary>
    public abstract class RenderingException : ReportingWorkerException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".rendering";
        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="message">
        /// Exception details.
        /// </param>
        /// <param name="inner">
        /// Inner exception.
        /// </param>
        public RenderingException(string message, System.Exception inner)
           : base("An error occurred during report rendering: " + message, inner)
        {
        }
    }
    /// <summary>
    /// Exception threw when reporting can't not detect error reason.
    /// </summary>
    public class UnknownRenderingException : RenderingException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".unknown";
        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="inner">
        /// Inner exception.
        /// </param>
        public UnknownRenderingException(System.Exception inner)
           : base("An unknown error occurred during worker task execution", inner)
        {
        }
    }
    /// <summary>
    /// Exception threw when report rendering is cancelled.
    /// </summary>
    public class RenderingCancelledException : RenderingException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".cancelled";
        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="inner">
        /// Inner exception.
        /// </param>
        public RenderingCancelledException(System.Exception inner)
           : base("Task cancelled d during worker task execution", inner)
        {
        }
    }
}
