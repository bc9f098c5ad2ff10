/*
 * Reflection and expression-tree helpers: constructor injection from an IServiceProvider,
 * property-wise shallow copies compiled once per type pair, JSON conversion with fixed Newtonsoft
 * settings, and cached default values per Type. The copy helpers and GetDefaultValue follow one
 * pattern: a lock-free cache lookup, then a lock with a second lookup so only one thread compiles,
 * then the compiled delegate is stored and invoked. Both copy helpers pass every property value
 * through FixIEnumerable.
 */
namespace Grapecity.Enterprise.Scheduler.Facade.Extensions
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Linq;
    using System.Reflection;
    using Newtonsoft.Json;
    using Microsoft.Extensions.DependencyInjection;

    internal static class HelperExtensions
    {
        /// <summary>
        /// Resolves Enumerable.ToList, the open generic method that FixIEnumerable closes over the
        /// element type.
        /// </summary>
        static MethodInfo LinqToArray = typeof(Enumerable).GetMethod("ToList", BindingFlags.Static | BindingFlags.Public);

        /// <summary>
        /// Only closed IEnumerable&lt;X&gt; interface types are rewritten: a null source stays
        /// null, and any other value becomes a new List&lt;X&gt; of the same elements, so the copy
        /// does not share the source's sequence object. List&lt;X&gt;, arrays and all other types
        /// pass through unchanged and are copied by reference.
        /// </summary>
        public static Expression FixIEnumerable(Expression expression, Type type)
        {
            if (type.IsInterface &&
                type.IsGenericType &&
                !type.IsGenericTypeDefinition &&
                type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                var buildIn = LinqToArray.MakeGenericMethod(new Type[] { type.GenericTypeArguments[0] });

                return
                    Expression.Condition(
                        test: Expression.Equal(expression, Expression.Constant(null)),
                        ifTrue: Expression.Constant(null, buildIn.ReturnType),
                        ifFalse: Expression.Call(null, buildIn, expression)
                    );
            }
            else
            {
                return expression;
            }
        }

        /// <summary>
        /// Resolves every constructor parameter by its exact type with GetRequiredService, which
        /// throws when a type is not registered, then returns null if the built object is not a T.
        /// </summary>
        public static T? Generate<T>(this ConstructorInfo constructor, IServiceProvider service) where T : class
        {
            var p = constructor.GetParameters();

            List<object> parameters = new();

            foreach (var param in p)
            {
                parameters.Add(service.GetRequiredService(param.ParameterType));
            }

            return constructor.Invoke(parameters.ToArray()) as T;
        }

        static ConcurrentDictionary<(Type src, Type dst), object> _factory2Map = new();

        /// <summary>
        /// Copies each readable and writable property of T, public or not, onto the U property with
        /// the same name and exactly the same type; unmatched U properties keep whatever U's
        /// parameterless constructor set. Properties come from typeof(T), so members declared only
        /// on a derived runtime type are not copied.
        /// </summary>
        public static U? CloneTo<T, U>(this T instance) where T : class where U : class
        {
            var srcType = typeof(T);

            var dstType = typeof(U);

            if (_factory2Map.TryGetValue((srcType, dstType), out var factory))
            {
                if (factory is Func<T, U> convert)
                {
                    return convert(instance);
                }
            }

            lock (_factory2Map)
            {
                if (_factory2Map.TryGetValue((srcType, dstType), out factory))
                {
                    if (factory is Func<T, U> convert)
                    {
                        return convert(instance);
                    }
                }

                var p = Expression.Parameter(srcType);

                var b = Expression.Variable(dstType);

                // U needs a parameterless constructor, public or not, because the delegate always
                // starts from new U().
                var assignList = new List<Expression>
                {
                      Expression.Assign(b, Expression.New(
                             dstType.GetConstructor(
                                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                                null,
                                Type.EmptyTypes,
                                null)))
                };

                var srcProps = srcType.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite);

                var dstProps = dstType.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite);

                foreach (var sProp in srcProps)
                {
                    // Example: a source Name of type string matches a destination Name of type
                    // string, but not a destination Name of type object.
                    var dProp = dstProps.FirstOrDefault(p => p.Name == sProp.Name && p.PropertyType == sProp.PropertyType);

                    if (dProp != default)
                    {
                        assignList.Add(Expression.Assign(Expression.MakeMemberAccess(b, dProp), FixIEnumerable(Expression.MakeMemberAccess(p, sProp), sProp.PropertyType)));
                    }
                }

                // The last expression of a block is its value, so the lambda returns the filled b.
                assignList.Add(b);

                factory = Expression.Lambda<Func<T, U>>(Expression.Block(new ParameterExpression[] { b }, assignList), p).Compile();

                _factory2Map[(srcType, dstType)] = factory;

                return ((Func<T, U>)factory).Invoke(instance);
            }
        }

        static ConcurrentDictionary<Type, object> _factoryMap = new();

        /// <summary>
        /// Uses the same compile-and-cache scheme as CloneTo with T at both ends, so every readable
        /// and writable property is copied. Reference values other than IEnumerable&lt;X&gt; are
        /// shared with the source, which makes this a shallow copy.
        /// </summary>
        public static T Clone<T>(this T instance) where T : class
        {
            var type = typeof(T);

            if (_factoryMap.TryGetValue(type, out var factory))
            {
                if (factory is Func<T, T> convert)
                {
                    return convert.Invoke(instance);
                }
            }

            lock (_factoryMap)
            {
                if (_factoryMap.TryGetValue(type, out factory))
                {
                    if (factory is Func<T, T> convert)
                    {
                        return convert.Invoke(instance);
                    }
                }

                var p = Expression.Parameter(type);

                var b = Expression.Variable(type);

                var list = new List<Expression>
                {
                      Expression.Assign(b, Expression.New(
                             type.GetConstructor(
                                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)))
                };

                var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);

                foreach (var prop in properties)
                {
                    if (prop.CanWrite && prop.CanRead)
                    {
                        list.Add(Expression.Assign(Expression.MakeMemberAccess(b, prop), FixIEnumerable(Expression.MakeMemberAccess(p, prop), prop.PropertyType)));
                    }
                }

                list.Add(b);

                factory = Expression.Lambda<Func<T, T>>(Expression.Block(new ParameterExpression[] { b }, list), p).Compile();

                _factoryMap[type] = factory;

                return ((Func<T, T>)factory).Invoke(instance);
            }
        }

        /// <summary>
        /// Missing JSON members are skipped instead of failing, nesting deeper than 32 levels makes
        /// reading throw, and no type names are written or honoured.
        /// </summary>
        static JsonSerializerSettings SerializerSettings { get; } = new JsonSerializerSettings
        {
            MissingMemberHandling = MissingMemberHandling.Ignore,
            MaxDepth = 32,
            TypeNameHandling = TypeNameHandling.None
        };

        public static string Serialize<T>(this T obj)
        {
            return JsonConvert.SerializeObject(obj, SerializerSettings);
        }

        public static T? Deserialize<T>(this string str)
        {
            return JsonConvert.DeserializeObject<T>(str, SerializerSettings);
        }

        static ConcurrentDictionary<Type, object?> _defaultValueMap = new();

        /// <summary>
        /// 获取类型对应的默认值
        /// </summary>
        /// <param name="type">类型</param>
        /// <returns>默认值</returns>
        public static object? GetDefaultValue(this Type type)
        {
            if (_defaultValueMap.TryGetValue(type, out var value))
            {
                return value;
            }

            lock (_defaultValueMap)
            {
                if (_defaultValueMap.TryGetValue(type, out value))
                {
                    return value;
                }

                // Boxes default(type): typeof(int) yields a boxed 0 and typeof(string) yields
                // null. Null results are cached too, because TryGetValue still reports the key as
                // present.
                value = Expression.Lambda<Func<object>>(Expression.Convert(Expression.Default(type), typeof(object))).Compile().Invoke();

                _defaultValueMap[type] = value;

                return value;
            }
        }
    }
}
