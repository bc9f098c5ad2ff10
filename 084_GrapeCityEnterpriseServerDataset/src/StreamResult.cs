/*
 * An MVC FileResult whose body is produced by a callback that writes straight to the response
 * stream. ExecuteResultAsync hands the result to a private executor, which sets the file headers
 * and then runs the callback. The first constructor supplies a callback that writes the columns
 * and rows as CSV.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class StreamResult : FileResult
    {
        #region Constructors

        public StreamResult(List<(string,Type)> columns, IEnumerable<IEnumerable<object>> rows, Action finalize) : this(
            new MediaTypeHeaderValue("application/octet-stream"),
            async (outputStream, httpContext) =>
            {
                try
                {
                    // UTF-8 without a byte-order mark, so the body starts directly with the type
                    // record.
                    var writer = new DataRowWriter(outputStream, new UTF8Encoding(false));
                    await writer.WriteAsync(columns, rows);
                }
                catch (Exception) { }
                finally
                {
                    // Exceptions from writing are caught and dropped. The finally block still
                    // closes the response stream and then runs finalize, whether or not writing
                    // completed.
                    outputStream.Close();
                    finalize?.Invoke();
                }
            }
        )
        {
        }

        public StreamResult(string contentType, Func<Stream, ActionContext, Task> callback) : this(MediaTypeHeaderValue.Parse(contentType), callback)
        {
        }

        public StreamResult(MediaTypeHeaderValue contentType, Func<Stream, ActionContext, Task> callback) : base(contentType?.ToString())
        {
            Callback = callback ?? throw new ArgumentNullException(nameof(callback));
        }
        #endregion

        public Func<Stream, ActionContext, Task> Callback
        {
            get => _callback;
            // Both the constructor and this setter reject null, so ExecuteAsync can invoke the
            // callback without checking.
            set => _callback = value ?? throw new ArgumentNullException(nameof(value));
        }

        private Func<Stream, ActionContext, Task> _callback;

        public override Task ExecuteResultAsync(ActionContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            var executor = new FileCallbackResultExecutor(context.HttpContext.RequestServices.GetRequiredService<ILoggerFactory>());
            return executor.ExecuteAsync(context, this);
        }

        private sealed class FileCallbackResultExecutor : FileResultExecutorBase
        {
            public FileCallbackResultExecutor(ILoggerFactory loggerFactory)
                : base(CreateLogger<FileCallbackResultExecutor>(loggerFactory))
            {
            }

            public Task ExecuteAsync(ActionContext context, StreamResult result)
            {
                // No length is passed, since the size is unknown until the callback has finished
                // writing.
                SetHeadersAndLog(context, result, null, enableRangeProcessing: true);
                return result.Callback(context.HttpContext.Response.Body, context);
            }
        }
    }
}
