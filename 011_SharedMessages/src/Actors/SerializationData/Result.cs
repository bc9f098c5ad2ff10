/*
 * A new Result starts with Success true and an empty, non-null Errors list.
 */
using System.Collections.Generic;

namespace SharedMessages.Actors.SerializationData;

public sealed class Result<T>
{
    public T Data;
    public bool Success = true;
    public List<ResultError> Errors = new();
}
