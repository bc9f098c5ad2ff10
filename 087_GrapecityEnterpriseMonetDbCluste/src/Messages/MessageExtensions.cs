/*
 * Builds a failed reply for any server request. It finds the response type whose full name matches
 * the request's, with RequestMessage swapped for ResponseMessage in the last segment. A
 * parameterless-constructor delegate is compiled once per request type and cached.
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Messages;

internal static class MessageExtensions
{
    private static readonly ConcurrentDictionary<Type, Func<IServerResponseMessage>> _factory =
        new ConcurrentDictionary<Type, Func<IServerResponseMessage>>();

    public static IServerResponseMessage CreateFailResponse(
        this IServerRequestMessage message, int errorCode, string failureCause)
    {
        var requestType = message.GetType();
        var factory = _factory.GetOrAdd(requestType, sourceType =>
        {
            // Only the last dotted segment is renamed. For example, the ending
            // Client_RunDDLCommandRequestMessage becomes Client_RunDDLCommandResponseMessage. If
            // no such type loads, Type.GetType yields null and the lookup throws.
            var parts = sourceType.FullName.Split('.');
            ref var lastPart = ref parts[^1];
            lastPart = lastPart.Replace("RequestMessage", "ResponseMessage");
            return Expression.Lambda<Func<IServerResponseMessage>>(
                Expression.New(Type.GetType(string.Join('.', parts)).GetConstructor(Type.EmptyTypes))).Compile();
        });
        // The new reply echoes the request's QueryId and is marked as failed with the given code
        // and cause.
        var responseMessage = factory();
        responseMessage.QueryId = message.QueryId;
        responseMessage.Success = false;
        responseMessage.ErrorCode = errorCode;
        responseMessage.FailureCause = failureCause;
        return responseMessage;
    }
}
