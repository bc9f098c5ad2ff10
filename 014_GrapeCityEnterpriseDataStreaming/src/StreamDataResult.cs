/*
 * Streams a plain tabular result of named, typed columns into the HTTP response as an MVC action
 * result. The first constructor builds a callback that writes the columns and rows with
 * DataRowStreamWriter. Execution goes through a private executor, which sets headers and logs
 * before invoking the callback on the response body. On a write failure the connection is aborted,
 * and in every case the stream is closed and the finalize action runs.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Data.Streaming.Host
{
  public class StreamDataResult : FileResult
  {
    private Func<System.IO.Stream, ActionContext, Task> _callback;

    /// <summary>
    /// Columns carry only a name and a type, without aggregates. The rows sequence is consumed
    /// during the write, not at construction.
    /// </summary>
    public StreamDataResult(
      IReadOnlyList<(string, Type)> columns,
      IEnumerable<IEnumerable<object>> rows,
      Action finalize)
      : this(new MediaTypeHeaderValue("application/octet-stream"), async (outputStream, httpContext) =>
      {
        try
        {
          await new DataRowStreamWriter(outputStream, Encoding.UTF8).WriteAsync<string, Type>(columns, rows);
        }
        catch (Exception)
        {
          // Aborting signals failure to the client, because a normal end of a partly written body
          // could look like a finished download.
          httpContext.HttpContext.Abort();
          throw;
        }
        finally
        {
          // Closing in finally releases the response stream even when the writer throws. Finalize
          // can then release whatever produced the rows.
          outputStream.Close();
          finalize?.Invoke();
        }
      })
    {
    }

    public StreamDataResult(
      string contentType,
      Func<System.IO.Stream, ActionContext, Task> callback)
      : this(MediaTypeHeaderValue.Parse(contentType), callback)
    {
    }

    public StreamDataResult(
      MediaTypeHeaderValue contentType,
      Func<System.IO.Stream, ActionContext, Task> callback)
      : base(contentType?.ToString())
    {
      // A null callback fails at construction rather than when the result executes.
      if (callback == null)
        throw new ArgumentNullException(nameof (callback));
      this.Callback = callback;
    }

    public Func<System.IO.Stream, ActionContext, Task> Callback
    {
      get
      {
        return this._callback;
      }
      set
      {
        // Keeps the invariant that Callback is never null, which the executor relies on when
        // invoking it.
        this._callback = value ?? throw new ArgumentNullException(nameof (value));
      }
    }

    public override Task ExecuteResultAsync(ActionContext context)
    {
      if (context == null)
        throw new ArgumentNullException(nameof (context));
      // A new executor is created per execution, so no state is shared between requests.
      return new StreamDataResult.FileCallbackResultExecutor(ServiceProviderServiceExtensions.GetRequiredService<ILoggerFactory>(context.HttpContext.RequestServices)).ExecuteAsync(context, this);
    }

    private sealed class FileCallbackResultExecutor : FileResultExecutorBase
    {
      public FileCallbackResultExecutor(ILoggerFactory loggerFactory)
        : base(FileResultExecutorBase.CreateLogger<StreamDataResult.FileCallbackResultExecutor>(loggerFactory))
      {
      }

      public Task ExecuteAsync(ActionContext context, StreamDataResult result)
      {
        // Headers are written before the callback starts streaming, because they cannot change
        // once body bytes go out.
        this.SetHeadersAndLog(context, (FileResult) result, new long?(), true);
        return result.Callback(context.HttpContext.Response.Body, context);
      }
    }
  }
}
