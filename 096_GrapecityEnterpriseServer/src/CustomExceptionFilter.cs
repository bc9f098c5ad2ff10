/*
 * Logs every exception that reaches MVC exception filters as fatal, unless an earlier filter
 * marked it handled, and records the request path. The async entry point delegates to the
 * synchronous one. ExceptionHandled is never set here.
 */
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using System;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server
{
	class CustomExceptionFilter : IExceptionFilter, IAsyncExceptionFilter
	{
		public void OnException(ExceptionContext context)
		{
			if (!context.ExceptionHandled)
			{
				var logger = new CustomLogger<CustomExceptionFilter>(() => context.HttpContext, () => (ControllerActionDescriptor)context.ActionDescriptor);
				logger.Fatal(context.Exception, "Request: {path} has a unhandled exception {@Exception}", context.HttpContext?.Request?.Path, context.Exception);
			}
		}

		public Task OnExceptionAsync(ExceptionContext context)
		{
			this.OnException(context);
			return Task.CompletedTask;
		}
	}
}
