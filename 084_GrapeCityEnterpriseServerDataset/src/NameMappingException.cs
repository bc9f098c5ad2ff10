/*
 * Exception for name-mapping failures that carries a string error code; the code stays null when a
 * constructor without one is used.
 */
namespace Grapecity.Enterprise.Server.Dataset;

internal class NameMappingException : Exception
{
    public string ErrorCode { get; }

    public NameMappingException()
    {
    }

    public NameMappingException(string errorCode)
    {
        ErrorCode = errorCode;
    }

    public NameMappingException(string errorCode, string message) : base(message)
    {
        this.ErrorCode = errorCode;
    }
}
