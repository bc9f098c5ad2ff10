namespace Grapecity.Enterprise.Reporting.Plugin.Collections
{
    /// <summary>
    /// One culture's documentation of a user function, read from the function's XML doc comment.
    /// </summary>
    public class UserFunctionDescription
    {
        public string Culture { get; set; }
        public string Label { get; set; }
        public string Syntax { get; set; }
        public string Description { get; set; }
        public string Example { get; set; }
    }
}
