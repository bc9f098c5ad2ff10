/*
 * Error entry with a code, a message, a context object and an optional Exception.
 */
using System;

namespace SharedMessages.Actors.SerializationData;

public sealed class ResultError
{
    public string ErrorCode;
    public string ErrorMessage;
    public object ErrorMessageContext;
    public Exception Exception;
}
