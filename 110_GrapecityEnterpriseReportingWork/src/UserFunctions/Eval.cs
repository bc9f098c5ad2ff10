/*
 * Builds the dynamic object that expression evaluation calls to reach compiled custom-code
 * instances. Each instance is wrapped in a ProxyObject, which dispatches member reads and calls by
 * name through a static DynamicDispatch.Invoke method. That method is found by reflection in an
 * assembly loaded by name through the supplied assembly loader. CustomCodeProxy tries its wrapped
 * instances in order and returns the first non-null result. Results that are not value types,
 * strings, arrays of those, or MarshalByRefObjects are wrapped in a new ProxyObject, so further
 * member access goes through the same dispatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Core.Scripting;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace Grapecity.Enterprise.ReportingWorker.UserFunctions
{
    internal class Eval
    {
        public static IDynamicObject CreateCustomCodeModule(IEnumerable<object> instances, IAssemblyLoader assemblyLoader)
        {
            // Select is deferred, so new ProxyObjects are created every time CustomCodeProxy
            // enumerates its instances. Null entries stay null, because the ProxyObject
            // constructor rejects null.
            var inst = instances.Select(instance => instance == null ? null : new ProxyObject(instance, assemblyLoader));
            return new CustomCodeProxy(inst);
        }

    }

    internal sealed class CustomCodeProxy : MarshalByRefObject, IDynamicObject
    {
        private readonly IEnumerable<IDynamicObject> _instances;

        public CustomCodeProxy(IEnumerable<IDynamicObject> instances)
        {
            _instances = instances;
        }

        /// <summary>
        /// The first instance returning non-null wins; an exception or a null result both move on
        /// to the next instance. For example, with instances A and B, if A throws and B returns 5,
        /// the result is 5. If no instance succeeds, the result is null, so a member that really
        /// returns null looks the same as a missing one. A null entry throws here and is skipped.
        /// </summary>
        public object GetValue(string name)
        {
            foreach(var instance in _instances)
            {
                try 
                { 
                    var value = instance.GetValue(name); 
                    if (value != null)
                    {
                        return value;
                    }
                }
                catch (Exception) { }
            }
            return null;
        }

        /// <summary>
        /// Same first-non-null search as GetValue. This catch also absorbs the SecurityException
        /// that ProxyObject.Invoke rethrows, so it does not escape CustomCodeProxy.
        /// </summary>
        public object Invoke(string name, object[] args)
        {
            foreach (var instance in _instances)
            {
                try
                {
                    var value = instance.Invoke(name, args);
                    if (value != null)
                    {
                        return value;
                    }
                }
                catch (Exception) { }
            }

            return null;
        }
    }

    /// <summary>
    /// A proxy object for a runtime-created instance of a custom code type.
    /// </summary>
    internal sealed class ProxyObject : MarshalByRefObject, IDynamicObject
    {
        private readonly object _instance;
        /// <summary>
        /// Passed on to every nested ProxyObject created by Wrap.
        /// </summary>
        private IAssemblyLoader _assemblyLoader { get; set; }

        public ProxyObject(object instance, IAssemblyLoader assemblyLoader)
        {
            if (instance == null)
                throw new ArgumentNullException("instance");
            _instance = instance;
            _assemblyLoader = assemblyLoader;
        }

        /// <summary>
        /// Dispatches the name with null arguments through DynamicDispatch.Invoke. Any failure,
        /// including a failed assembly load or a missing type or method, which surfaces as an
        /// exception, returns null.
        /// </summary>
        public object GetValue(string name)
        {
            try
            {
                var expressionInfoAssembly = _assemblyLoader.LoadFromAssemblyName(new System.Reflection.AssemblyName("Fennetix.Data.ExpressionInfo"));
                var evalHelperType = expressionInfoAssembly.GetType("GrapeCity.Enterprise.Data.Expressions.Evaluation.DynamicDispatch");
                // The lookup demands the exact parameter list (string, object, object[]); it is
                // repeated on every call.
                var invokeMethodMi = evalHelperType.GetMethod("Invoke", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public, null,
                    new Type[] { typeof(string), typeof(object), typeof(object[]) }, null);
                var returnvalue = invokeMethodMi.Invoke(null, new object[] { name, _instance, null });
                return Wrap(returnvalue);
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Same dispatch as GetValue but with the caller's arguments; a SecurityException
        /// propagates, while every other exception returns null.
        /// </summary>
        public object Invoke(string name, object[] args)
        {
            try
            {
                var expressionInfoAssembly = _assemblyLoader.LoadFromAssemblyName(new System.Reflection.AssemblyName("Fennetix.Data.ExpressionInfo"));
                var evalHelperType = expressionInfoAssembly.GetType("GrapeCity.Enterprise.Data.Expressions.Evaluation.DynamicDispatch");
                var invokeMethodMi = evalHelperType.GetMethod("Invoke", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public, null,
                    new Type[] { typeof(string), typeof(object), typeof(object[]) }, null);
                var returnvalue = invokeMethodMi.Invoke(null, new object[] { name, _instance, args });
                return Wrap(returnvalue);
            }
            catch (System.Security.SecurityException) { throw; }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Checks run in order: plain values, arrays of plain elements, and objects that already
        /// marshal by reference are returned unchanged; anything else gets its own proxy.
        /// </summary>
        private object Wrap(object value)
        {
            if (value == null)
                return null;

            var type = value.GetType();
            if (IsSerializable(type))
                return value;

            // An int[] or string[] is returned as is. An object[] is wrapped whole, because object
            // is not a value type or string.
            if (type.IsArray && IsSerializable(type.GetElementType()))
                return value;

            if (value is MarshalByRefObject)
              return value;

            // The nested proxy shares this proxy's assembly loader so chained calls can dispatch.
            return new ProxyObject(value, _assemblyLoader);
        }

        /// <summary>
        /// Enum, primitive, decimal and DateTime are all value types, so the result is true exactly
        /// for value types and string.
        /// </summary>
        private static bool IsSerializable(Type type)
        {
            return type.GetTypeInfo().IsEnum
                    || type.GetTypeInfo().IsValueType
                    || type.IsPrimitive
                    || (Type.GetTypeCode(type) == TypeCode.Decimal)
                    || (Type.GetTypeCode(type) == TypeCode.DateTime)
                    || (Type.GetTypeCode(type) == TypeCode.String
                    );
        }

    }
}
