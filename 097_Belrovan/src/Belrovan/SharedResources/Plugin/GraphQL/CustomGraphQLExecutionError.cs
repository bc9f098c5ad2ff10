/*
 * A GraphQL execution error that carries an integer code and a case-insensitive context dictionary
 * with its message. The constructors that take only a message, or a message and an exception,
 * leave Code at zero.
 */
using System;
using System.Collections.Generic;
using GraphQL;

namespace Belrovan.SharedResources.Plugin.GraphQL;

public class CustomGraphQLExecutionError : ExecutionError
{
    public CustomGraphQLExecutionError(string message) : base(message)
    {
        Context = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
    }

    public CustomGraphQLExecutionError(string message, Exception innerException) : base(message, innerException)
    {
        Context = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
    }

    public CustomGraphQLExecutionError(int code, string message, IDictionary<string, object>? context = null)
        : base(message)
    {
        Code = code;
        // A context passed in by the caller is used as it is, so that dictionary's own key
        // comparer applies instead of the ignore-case one.
        Context = context ?? new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
    }

    public int Code { get; set; }

    /// <summary>
    /// Declared with new, so this hides the base Context: code that holds the error typed as
    /// ExecutionError reads the base member, not this dictionary.
    /// </summary>
    public new IDictionary<string, object> Context { get; set; }
}
