/*
 * Declares a service that builds user functions into a result from a factory, a loader and a
 * parameter source, and an enum separating user-function code from report code.
 */
using GrapeCity.ActiveReports.Core.Rendering.Remote;
using GrapeCity.ActiveReports.Core.Scripting;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using System;

namespace Grapecity.Enterprise.ReportingWorker.UserFunctions
{
    public interface IUserFunctionsService
    {
        UserFunctionsResult Build(
            UserFunctions userFunctions,
            IInstanceFactory instanceFactory,
            IAssemblyLoader assemblyLoader,
            Func<Parameters> parameters
            );
    }

    public enum SourceCodeType
    {
        UserFunction,
        ReportCode
    }
}   
