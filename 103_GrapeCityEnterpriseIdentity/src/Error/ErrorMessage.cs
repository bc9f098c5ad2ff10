namespace GrapeCity.Enterprise.Identity.Error
{
    /// <summary>
    /// One error sent to API clients: a code from <see cref="ErrorCode"/>, a message and optional context.
    /// </summary>
    public class ErrorMessage
    {
        public ErrorMessage()
        {
        }

        public ErrorMessage(string code, string message, object context = null)
        {
            Code = code;
            Message = message;
            Context = context;
        }

        public string Code { get; set; }

        public string Message { get; set; }

        public object Context { get; set; }
    }
}
