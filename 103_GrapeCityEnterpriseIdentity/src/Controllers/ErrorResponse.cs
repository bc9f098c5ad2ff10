namespace GrapeCity.Enterprise.Identity.Controllers
{
    /// <summary>
    /// Body of an error reply: <c>{ "errors": [...] }</c>.
    /// </summary>
    public class ErrorResponse<TErrors>
    {
        public ErrorResponse(TErrors errors)
        {
            Errors = errors;
        }

        public TErrors Errors { get; set; }
    }
}
