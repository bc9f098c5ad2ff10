/*
 * Gives derived controllers one-line helpers that build error replies or an empty success reply.
 * Each specialised helper passes a fixed code and message into ErrorResult(string, ...), which
 * funnels into ErrorResult(ErrorMessage).
 */
using System;
using GrapeCity.Enterprise.Identity.Error;
using Microsoft.AspNetCore.Mvc;

namespace GrapeCity.Enterprise.Identity.Controllers
{
    /// <summary>
    /// Base of the service's controllers: replies are never cached, and errors go out as
    /// <c>{ "errors": [{ code, message, context }] }</c>.
    /// </summary>
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class NoCacheControllerBase : Controller
    {
        protected JsonResult ErrorResult(ErrorMessage error)
        {
            // Wraps the single error in a one-element array; JsonResult sets no status code
            // itself.
            return new JsonResult(new ErrorResponse<ErrorMessage[]>(new[] { error }));
        }

        protected JsonResult ErrorResult(string code, string message, object context = null)
        {
            return ErrorResult(new ErrorMessage(code, message, context));
        }

        protected JsonResult InvalidParameterErrorResult(object context = null)
        {
            return ErrorResult(ErrorCode.CM_InvalidParameter, "Invalid parameter.", context);
        }

        protected JsonResult NoPermissionErrorResult(string operation, string resourceId)
        {
            // The context holds the operation and the resourceId under the key id; for example,
            // operation "delete" yields "No permission to delete."
            return ErrorResult(ErrorCode.CM_NoPermission, $"No permission to {operation}.", new { operation, id = resourceId });
        }

        protected JsonResult ResourceNotFoundErrorResult(object context = null)
        {
            return ErrorResult(ErrorCode.CM_ResourceNotFound, "Resource not found.", context);
        }

        protected JsonResult ExceptionErrorResult(Exception exception)
        {
            // Only the exception's Message is sent, with no context and no stack trace.
            return ErrorResult(ErrorCode.NativeException, exception.Message);
        }

        protected IActionResult SuccessResult()
        {
            // Ok() sends an empty 200 reply with no errors body.
            return Ok();
        }
    }
}
