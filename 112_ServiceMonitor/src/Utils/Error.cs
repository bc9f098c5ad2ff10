/*
 * Holds an error code with optional text and an optional context object; the parameterless
 * constructor leaves all three null.
 */
namespace ServiceMonitor.Utils
{
    /// <summary>
    /// 错误
    /// </summary>
    public class Error
    {
        public string ErrorCode { get; set; }
        public string ErrorText { get; set; }
        public object Context { get; set; }

        public Error()
        {
        }

        public Error(string code, string text = null, object context = null)
        {
            ErrorCode = code;
            ErrorText = text;
            Context = context;
        }
    }
}
