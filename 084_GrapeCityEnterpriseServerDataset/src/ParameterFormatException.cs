/*
 * Format exception for parameter values that don't fit their type; it carries an integer error
 * code, which is zero when none is given.
 */
namespace Grapecity.Enterprise.Server.Dataset;

/// <summary>
/// 参数格式不符合类型要求
/// </summary>
internal class ParameterFormatException : FormatException
{
    public int ErrorCode { get; }

    public ParameterFormatException()
    {
    }

    public ParameterFormatException(int errorCode)
    {
        ErrorCode = errorCode;
    }

    public ParameterFormatException(int errorCode, string message) : base(message)
    {
        ErrorCode = errorCode;
    }
}
