/*
 * Gives dataset providers their shared parts. It fixes DataProvider to Dataset, matches documents
 * by the dataset document type and answers SupportQuery from each subclass's SupportedQueryTypes.
 * It also defines the exceptions the providers throw.
 */
using Grapecity.Enterprise.Server.Dataset.Model;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Grapecity.Enterprise.Server.Storage;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    internal abstract class DatasetDataProviderBase : IResultSetDataProvider
    {
        public abstract string DataProviderName { get; }
        
        protected abstract QueryType[] SupportedQueryTypes { get; }

        public DataProvider DataProvider { get; } = DataProvider.Dataset;

        public abstract Task<QueryResultModel> GenerateAsync(GenerateInfo info, CancellationToken cancellationToken);

        public virtual bool Match(Document doc)
            => doc.DocumentType == DatasetConstants.DocumentType;

        /// <summary>
        /// A null array means no query type is supported, so the method returns false instead of
        /// throwing.
        /// </summary>
        public bool SupportQuery(QueryType queryType)
        {
            if (SupportedQueryTypes != null)
            {
                return SupportedQueryTypes.Any(p => p == queryType);
            }

            return false;
        }

        /// <summary>
        /// Always throws; callers rely on this to skip their own null handling after a failed
        /// lookup.
        /// </summary>
        protected void ThrowDocumentNotFound(string documentTitle)
        {
            var resource = new DatasetDataProviderException("Can't read specified dataset document " + documentTitle);
            throw resource;
        }

        public class DatasetDataProviderException : Exception
        {
            /// <summary>
            /// Stays 0 when the message-only constructor is used; only the code-taking constructor
            /// sets it.
            /// </summary>
            public int ErrorCode { get; }

            public DatasetDataProviderException(string message, Exception innerException = null) : base(message, innerException)
            {
            }

            public DatasetDataProviderException(int errorCode, string message, Exception innerException = null) : base(message, innerException)
            {
                this.ErrorCode = errorCode;
            }
        }

        public class ContextParameterValueEmptyException : DatasetDataProviderException
        {
            /// <summary>
            /// Builds a new ErrorResult from DatasetPluginErrors each time it is read.
            /// </summary>
            public new ErrorResult ErrorResult => new ErrorResult(DatasetPluginErrors.ContextParameterValueEmptyError());

            public ContextParameterValueEmptyException(string message, Exception innerException) : base(message, innerException)
            {

            }
        }
    }
}
