/*
 * Job lifecycle states; NotStarted has value 0 and is the default.
 */
namespace Grapecity.Enterprise.Server.Services
{
    public enum JobStatus
    {
        NotStarted, Started, Failed, Completed, Verifying, Verified, Cancelled,Finished
    }
}
