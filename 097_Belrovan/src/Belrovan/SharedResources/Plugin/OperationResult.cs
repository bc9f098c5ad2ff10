namespace Belrovan.SharedResources.Plugin;

/// <summary>
/// Result body of an API call: the value it produced (an id, or a message when nothing was found).
/// </summary>
public class OperationResult<T>
{
    public OperationResult(T result)
    {
        Result = result;
    }

    public T Result { get; }
}

/// <summary>
/// Operation result with an extra message for the user (for example a font whose name was not
/// recognised).
/// </summary>
public class AdditionalOperationResult<T> : OperationResult<T>
{
    public AdditionalOperationResult(T result) : base(result)
    {
    }

    public string Message { get; set; }
}

/// <summary>
/// Result of a finished create/update handler: the id of the document it wrote, plus optional data.
/// </summary>
public class FinishHandlerResult<TData, TId>
{
    public FinishHandlerResult(TId id)
    {
        Id = id;
    }

    public TId Id { get; }

    public TData Data { get; set; }
}
