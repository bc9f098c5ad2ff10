using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Scripting;
using Grapecity.Enterprise.ReportingWorker.UserFunctions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ReportingPayloads.Worker;

namespace Grapecity.Enterprise.ReportingWorker.Controllers
{
    /// <summary>
    /// Builds the user functions the reporting plug-in sends with its "build" job (one source per
    /// language) and answers whether they compile, with the compiler's errors.
    /// </summary>
    [Route("api/[controller]")]
    [Authorize]
    public class UserFunctionsController : Controller
    {
        [HttpPost("build")]
        public IActionResult Build([FromBody] Dictionary<Language, string> userFunctions, [FromServices] IUserFunctionsService userFunctionsService)
        {
            using var assemblyLoader = new AssemblyLoader();
            var result = userFunctionsService.Build(new UserFunctions.UserFunctions
            {
                SourceCodes = userFunctions.Select(f => new SourceCode { Type = SourceCodeType.UserFunction, Language = f.Key, Code = f.Value }).ToArray(),
                ClassInstances = Array.Empty<CodeClassInstance>()
            }, null, assemblyLoader, () => null);
            return Json(new UserFunctionResult { Succeeded = result.Succeeded, CompilationInfos = result.CompilationInfos });
        }
    }
}
