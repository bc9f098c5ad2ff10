/*
 * Defines the plugin's exception type and turns exceptions raised by controller actions into JSON
 * error responses. DatasetPluginException carries a message key, a message and optional context,
 * and builds its Message text from them plus its Data entries.
 * DatasetPluginExceptionFilterAttribute chooses a response shape by exception type, checked in a
 * fixed order. GcException chains and unrecognized exceptions go through ErrorResultBuilder, which
 * keeps property names exactly as declared.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.CotManager.Abstractions;
using static Grapecity.Enterprise.Server.Dataset.Services.DatasetDataProviderBase;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class DatasetPluginException : Exception
    {
        /// <summary>
        /// Cache for Message. It is built on first read, so Data or Context changes made afterwards
        /// do not appear in it.
        /// </summary>
        private string _message = null;

        //属性
        /// <summary>
        /// [必填]插件抛出的异常的信息KEY
        /// </summary>
        public string ErrorMessageKey { get; set; }
        /// <summary>
        /// [必填]插件抛出的异常的信息，应尽可能的详细
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// [可选]错误上下文，本异常中记录的上下文信息会被追加到相关LOG或返回结果中
        /// 返回给客户端的错误处理方法无法使用此属性的信息
        /// </summary>
        public Dictionary<string, string> Context { get; set; }

        //构造函数
        public DatasetPluginException(string messageKey, string message, Dictionary<string, string> context = null)
        {
            // No message is passed to the base Exception; the Message override supplies the text
            // instead.
            this.ErrorMessageKey = messageKey;
            this.ErrorMessage = message;
            this.Context = context;
        }

        //方法,属性
        public override string Message
        {
            get
            {
                if (_message == null)
                {
                    // Layout: the message line, then ErrorMessageKey=key, then one key=value line
                    // per Data entry and per Context entry, e.g. "Load failed",
                    // "ErrorMessageKey=ds.load", "table=Orders" on separate lines.
                    var builder = new StringBuilder(ErrorMessage).AppendLine();
                    builder.Append(nameof(ErrorMessageKey)).Append("=").AppendLine(this.ErrorMessageKey);

                    //构造包含更多信息的文本    
                    foreach (var o in Data.Keys)
                    {
                        var oValue = Data[o];
                        // A null Data key appends nothing, leaving just "=value"; values are
                        // rendered by FormatValue.
                        builder.Append(o?.ToString()).Append("=").AppendLine(FormatValue(oValue));
                    }

                    if (Context != null)
                    {
                        foreach (var k in Context.Keys)
                        {
                            var v = Context[k];
                            builder.Append(k).Append("=").AppendLine(v);
                        }
                    }

                    _message = builder.ToString();
                }

                return _message;
            }
        }

        //无副作用的静态方法尽可能的置后
        static string FormatValue(object value)
        {
            // Null and DBNull get fixed labels before any reflection is done.
            if (value == null)
                return "null";
            if (value == DBNull.Value)
                return "DBNull";

            // Decides, per runtime type, whether the type declares its own public parameterless
            // ToString. DeclaredOnly excludes inherited methods, so a type that only inherits an
            // override counts as having none. The answer is cached per type.
            var overrideToStringFlag = overrideToStringMap.GetOrAdd(value.GetType(), (type) =>
            {
                var toStringMethod = type.GetMethod(
                    "ToString",
                    BindingFlags.Public
                    | BindingFlags.DeclaredOnly
                    | BindingFlags.Instance,
                    null,
                    Type.EmptyTypes, // empty array means no parameter.
                    null);

                return toStringMethod != null;
            });

            // e.g. int declares ToString, so 42 yields "42"; a class without its own ToString is
            // written as JSON such as {"A":1}.
            if (overrideToStringFlag)
            {
                return value.ToString();
            }

            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// Shared by all threads, hence the concurrent dictionary; under contention GetOrAdd may
        /// run the factory more than once for a type, which only repeats the same reflection.
        /// </summary>
        static ConcurrentDictionary<Type, bool> overrideToStringMap = new ConcurrentDictionary<Type, bool>();
    }

    /// <summary>
    /// 异常过滤器
    /// </summary>
    public class DatasetPluginExceptionFilterAttribute : ExceptionFilterAttribute
    {
        /// <summary>
        /// Branch order matters: the first matching type wins, so a subclass is handled by the
        /// earliest branch that tests any of its base types.
        /// </summary>
        public override void OnException(ExceptionContext context)
        {
            if (context.Exception is DatasetPluginException pluginException)
            {
                // Only the key and Context are sent; ErrorMessage is not part of this response.
                context.Result = new JsonResult(
                    new
                    {
                        errorMessageKey = pluginException.ErrorMessageKey,
                        pluginException.Context,
                    });
            }
            else if (context.Exception is GcException gcEx)
            {
                // The innermost GcException in the chain is reported, not the outer wrapper.
                GcException innerExp = GetInnerExp(gcEx);
                context.Result = ErrorResultBuilder.BuildErrorResult(innerExp);
            }
            else if (context.Exception is GrapeCity.Enterprise.Server.Semantic.Storage.EntityNotFoundException entityEx)
            {
                // The exception's Message is sent as the key and the missing entity's id as the
                // message; both EntityNotFoundException types, from different namespaces, produce
                // this same shape.
                context.Result = new JsonResult(
                    new
                    {
                        errorMessageKey = entityEx.Message,//key
                        errorMessage = entityEx.EntityId,
                    });
            }
            else if (context.Exception is GrapeCity.Enterprise.Storage.Facade.Exceptions.EntityNotFoundException entityNotFoundEx)
            {
                context.Result = new JsonResult(
                    new
                    {
                        errorMessageKey = entityNotFoundEx.Message,//key
                        errorMessage = entityNotFoundEx.EntityId,
                    });
            }
            else if (context.Exception is CotManagerException cotManagerException)
            {
                context.Result = new JsonResult(
                    new
                    {
                        errorCode = cotManagerException.ErrorCode,//key
                        errorMessage = cotManagerException.Message,
                        errorInnerExp = cotManagerException.InnerException,
                    });
            }
            else if (context.Exception is DatasetDataProviderException provideException)
            {
                context.Result = new JsonResult(
                    new
                    {
                        errorCode = provideException.ErrorCode,//key
                        errorMessage = provideException.Message,
                        errorInnerExp = provideException.InnerException,
                    });
            }
            else
            {
                // Fallback for every other exception: only its Message is returned.
                context.Result = ErrorResultBuilder.BuildErrorResult(context.Exception);
            }
        }

        /// <summary>
        /// Descends while the inner exception is also a GcException, e.g. Gc(A) wrapping Gc(B)
        /// wrapping an IOException returns B.
        /// </summary>
        private GcException GetInnerExp(GcException innerExp)
        {
            while (innerExp.InnerException != null && innerExp.InnerException is GcException) innerExp = innerExp.InnerException as GcException;
            return innerExp;
        }
    }

    internal class ErrorResultBuilder
    {
        //修改GcException返回错误信息
        public static JsonResult BuildErrorResult(GcException gcEx)
        {
            string errorCode = gcEx.ErrorCode.ToString();
            // The text starts from the Data entry "_gcErrorMessage". Every other Data entry whose
            // key does not start with an underscore is appended as a "key = value" line, e.g.
            // {_gcErrorMessage: "Failed", table: "Orders"} gives "Failed\r\ntable = Orders".
            string errorMessage = gcEx.Data["_gcErrorMessage"].ToString();
            foreach (DictionaryEntry item in gcEx.Data)
            {
                if (!item.Key.ToString().StartsWith("_"))
                {
                    errorMessage += $"\r\n{item.Key} = {item.Value}";
                }
            }

            // The full Data dictionary is sent as well, underscore keys included.
            return new JsonResult(new
            {
                errorCode,
                errorMessage,
                data = gcEx.Data,
                remoteStackTrace = true,
                gcErrors = gcEx.GcErrors,
            },
            new JsonSerializerSettings
            {
                ContractResolver = new CustomContractResolver()
            });
        }

        /// <summary>
        /// Chosen whenever the argument's static type is not GcException, as in the filter's
        /// fallback branch.
        /// </summary>
        public static JsonResult BuildErrorResult(Exception runtimeEx)
        {
            string errorMessage = runtimeEx.Message;
            var result = new JsonResult(new
            {
                errorMessage
            },
            new JsonSerializerSettings
            {
                ContractResolver = new CustomContractResolver()
            });

            return result;
        }

        /// <summary>
        /// Returns property names unchanged, so anonymous object members such as errorCode appear
        /// in the JSON exactly as written.
        /// </summary>
        public class CustomContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override string ResolvePropertyName(string propertyName)
            {
                return propertyName;
            }
        }
    }
}
