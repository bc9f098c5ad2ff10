/*
 * Turns arbitrary values into display strings and finds the directory of the running assembly.
 * FormatValue picks a rendering by type: fixed words for null and DBNull, strings as they are, and
 * sequences and tuples built from the formatted items by recursion. Other objects use their own
 * ToString or JSON serialization. A per-type cache, shared across threads, remembers whether a
 * type declares ToString, so the reflection lookup runs about once per type.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    internal class FormatterUtils
    {
        private static readonly ConcurrentDictionary<Type, bool> overrideToStringMap = new ConcurrentDictionary<Type, bool>();

        private static readonly string _codeBaseDir = GetCodeBaseDirectoryImpl();

        internal static string FormatValue(object value, bool throwError = true)
        {
            string result;
            if (value == null)
            {
                result = "null";
            }
            else if (value == DBNull.Value)
            {
                result = "DBNull";
            }
            else if (value is string text)
            {
                result = text;
            }
            else if (value is IEnumerable enum1)
            {
                List<String> values = new List<string>();
                foreach (var v in enum1)
                {
                    values.Add(FormatValue(v, throwError));
                }

                // For example an int array {1, 2} becomes "[1, 2]", and a null item becomes
                // "null".
                result = $"[{string.Join(", ", values)}]";
            }
            else if (value is ITuple enumTuple)
            {
                List<String> values = new List<string>();
                for (int i = 0; i < enumTuple.Length; i++)
                {
                    values.Add(FormatValue(enumTuple[i], throwError));
                }

                // Tuple items are joined with a bare comma, so (1, "a") becomes "(1,a)".
                result = $"({string.Join(",", values)})";
            }
            else
            {
                var overrideToString = overrideToStringMap.GetOrAdd(value.GetType(), (type) =>
                {
                    // DeclaredOnly means only a ToString declared on this exact type counts; a
                    // type that only inherits an override from a base class goes to JSON.
                    MethodInfo overrideToString = type.GetMethod("ToString",
                        BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance,
                        null, Type.EmptyTypes, null);
                    return overrideToString != null;
                });
                if (overrideToString)
                {
                    result = value.ToString();
                }
                else
                {
                    try
                    {
                        result = JsonConvert.SerializeObject(value);
                    }
                    catch
                    {
                        // With throwError false, a serialization failure falls back to ToString
                        // instead of propagating.
                        if (throwError)
                        {
                            throw;
                        }

                        result = value.ToString();
                    }
                }
            }

            return result;
        }

        internal static string GetCodeBaseDirectory() => _codeBaseDir;

        private static string GetCodeBaseDirectoryImpl()
        {
            string codeBase = Assembly.GetExecutingAssembly().CodeBase;
            UriBuilder uri = new UriBuilder(codeBase);
            // Unescaping turns percent escapes such as %20 back into characters so the path
            // matches the file system.
            string path = Uri.UnescapeDataString(uri.Path);
            var result = Path.GetDirectoryName(path);
            return result;
        }
    }
}
