/*
 * Builds result messages for command messages. For a failure, the result type comes from the
 * command's CommandResultFrom attribute or a naming convention, and is created through a cached
 * compiled constructor delegate. For a success, the caller picks the type. Both copy the command's
 * QueryId so a reply can be matched to its request.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Commands
{
    internal static class CommandExtensions
    {
        /// <summary>
        /// Holds one parameterless-constructor delegate per command type. GetOrAdd may build a
        /// delegate more than once under contention, but only one is stored.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, Func<IMonetDbResultMessage>> _factory = new ConcurrentDictionary<Type, Func<IMonetDbResultMessage>>();

        public static IMonetDbResultMessage CreateFailResult(this IMonetDbCommandMessage message, int errorCode, string failureCause)
        {
            var commandType = message.GetType();

            var factoryFunc = _factory.GetOrAdd(commandType, sourceType =>
            {
                var from = sourceType.GetCustomAttribute<CommandResultFromAttribute>(false);
                Type resultType = null;
                if (from != null)
                {
                    resultType = from.ResultType;
                }
                else
                {
                    // Without the attribute, every "Message" in the last name segment becomes
                    // "ResultMessage": Ns.Server_DDLCommandMessage becomes
                    // Ns.Server_DDLCommandResultMessage. Type.GetType with a plain name searches
                    // only the calling assembly and the core library.
                    var nameArray = sourceType.FullName.Split('.');
                    nameArray[nameArray.Length - 1] = nameArray[nameArray.Length - 1].Replace("Message", "ResultMessage");
                    resultType = Type.GetType(string.Join('.', nameArray));
                }
                return Expression.Lambda<Func<IMonetDbResultMessage>>(Expression.New(resultType.GetConstructor(Type.EmptyTypes))).Compile();
            });
            var result = factoryFunc();
            result.QueryId = message.QueryId;
            result.Success = false;
            result.ErrorCode = errorCode;
            result.FailureCause = failureCause;
            return result;
        }

        public static T CreateSuccessResult<T>(this IMonetDbCommandMessage message) where T : IMonetDbResultMessage, new()
        {
            var result = new T { QueryId = message.QueryId, Success = true };
            return result;
        }
    }
}
