/*
 * Streams a tabular result with per-column aggregate functions straight into the HTTP response
 * body as an MVC action result. The first constructor wraps the columns and rows in a callback
 * that writes them through SemanticDataRowStreamWriter. When MVC runs the result, the nested
 * executor sets the headers and then hands the response body to that callback. The caller's
 * finalize action runs once writing ends, whether it succeeded or failed.
 */
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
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
  public class SemanticStreamDataResult : FileResult
  {
    private Func<System.IO.Stream, ActionContext, Task> _callback;

    /// <summary>
    /// Each column is a name, a CLR type and an aggregate function. Rows are enumerated lazily
    /// while being written, so they can be produced on demand.
    /// </summary>
    public SemanticStreamDataResult(
      List<(string, Type, AggregateFunction)> columns,
      IEnumerable<IEnumerable<object>> rows,
      Action finalize)
      : this(new MediaTypeHeaderValue("application/octet-stream"), async (outputStream, httpContext) =>
      {
        try
        {
          // Encoding is fixed to UTF-8 here. Only callers of the other constructors can supply
          // their own writing logic.
          await new SemanticDataRowStreamWriter(outputStream, Encoding.UTF8).WriteAsync<string, Type, AggregateFunction>(columns, rows);
        }
        catch (Exception)
        {
          // Headers and part of the body may already be sent. Aborting the connection keeps the
          // client from reading a truncated stream as a complete one.
          httpContext.HttpContext.Abort();
          throw;
        }
        finally
        {
          // Runs on both success and failure, so the response stream is closed and finalize is
          // invoked exactly once per execution. A null finalize is skipped.
          outputStream.Close();
          finalize?.Invoke();
        }
      })
    {
    }

    public SemanticStreamDataResult(
      string contentType,
      Func<System.IO.Stream, ActionContext, Task> callback)
      : this(MediaTypeHeaderValue.Parse(contentType), callback)
    {
    }

    public SemanticStreamDataResult(
      MediaTypeHeaderValue contentType,
      Func<System.IO.Stream, ActionContext, Task> callback)
      : base(contentType?.ToString())
    {
      // Rejects null here; the setter also rejects null when the property is replaced later.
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
        this._callback = value ?? throw new ArgumentNullException(nameof (value));
      }
    }

    public override Task ExecuteResultAsync(ActionContext context)
    {
      if (context == null)
        throw new ArgumentNullException(nameof (context));
      // The logger factory is taken from the request's services, so a missing ILoggerFactory
      // registration throws here.
      return new SemanticStreamDataResult.FileCallbackResultExecutor(ServiceProviderServiceExtensions.GetRequiredService<ILoggerFactory>(context.HttpContext.RequestServices)).ExecuteAsync(context, this);
    }

    private sealed class FileCallbackResultExecutor : FileResultExecutorBase
    {
      public FileCallbackResultExecutor(ILoggerFactory loggerFactory)
        : base(FileResultExecutorBase.CreateLogger<SemanticStreamDataResult.FileCallbackResultExecutor>(loggerFactory))
      {
      }

      public Task ExecuteAsync(
        ActionContext context,
        SemanticStreamDataResult result)
      {
        // Passes no file length, so no fixed Content-Length comes from it. The returned range
        // information is ignored, and the callback always writes the whole body.
        this.SetHeadersAndLog(context, (FileResult) result, new long?(), true);
        return result.Callback(context.HttpContext.Response.Body, context);
      }
    }
  }
}
