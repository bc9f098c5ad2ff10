/*
 * Reads and writes values deep inside an object graph using a colon-separated path such as
 * "Services:Server:Upload:TempDirectory". Get and Set split the path and step one segment at a
 * time. Numeric segments index arrays, lists or dictionaries, and other segments match dictionary
 * keys by Equals or public instance properties by case-insensitive name through reflection. Set
 * also records the parent object and property, so a grown array can be stored back. It converts
 * some JSON values (Newtonsoft JToken) for List<string>, int? and Dictionary<string,string>
 * properties. A missing dictionary key throws, while a missing property yields null in Get and is
 * skipped in Set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace ServiceMonitor.Utils
{
    public class PropertyManager
    {
        public static object Get(object obj, string key)
        {
            var vals = key.Split(':');
            var cObj = obj;
            for (var i = 0; i < vals.Length; i++)
            {
                var val = vals[i];
                int iv;

                // A numeric segment on a value that is not an array, list or dictionary is
                // skipped, so cObj stays unchanged.
                if (int.TryParse(val, out iv))
                {
                    if (cObj is Array)
                    {
                        // GetValue(int) addresses a one-dimensional array, and an index out of
                        // range throws.
                        cObj = (cObj as Array).GetValue(iv);
                        continue;
                    }

                    if (cObj is IList)
                        cObj = (cObj as IList)[iv];
                    else if (cObj is IDictionary)
                        cObj = (cObj as IDictionary)[iv];

                    continue;
                }

                var cid = cObj as IDictionary;

                if (cid != null)
                {
                    var isFound = false;
                    // Keys are matched by a linear scan using Equals, which is case-sensitive for
                    // strings, unlike the property lookup below.
                    foreach (var k in cid.Keys)
                    {
                        if (k.Equals(val))
                        {
                            cObj = cid[k];
                            isFound = true;
                            break;
                        }
                    }

                    if (!isFound)
                    {
                        throw new Exception("Property '" + val + "' does not found.");
                    }

                    continue;
                }

                // Once cObj is null, every later property lookup also gives null, so a broken path
                // returns null rather than throwing.
                var pInfo = cObj?.GetType().GetProperty(val, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                cObj = pInfo?.GetValue(cObj, null);
            }

            return cObj;
        }

        /// <summary>
        /// Normally returns the root obj. When the root itself is an array that must grow, the new
        /// array is returned instead; when the root is a list, the same list is returned after the
        /// write.
        /// </summary>
        public static object Set(object obj, string key, object value)
        {
            var vals = key.Split(':');
            PropertyInfo parRef = null;
            object parObj = null;
            object cObj = obj;

            for (var i = 0; i < vals.Length; i++)
            {
                var isLeaf = i == vals.Length - 1;
                var val = vals[i];
                int iv;

                if (int.TryParse(val, out iv))
                {
                    //array
                    if (cObj is Array)
                    {
                        if (isLeaf)
                        {
                            var cArr = cObj as Array;

                            // An index at or past the end appends exactly one slot, whatever the
                            // index. For example, length 2 with index 5 gives a length-3 array
                            // with the value at position 2, and the new array's element type is
                            // value's runtime type.
                            if (cArr.Length <= iv)
                            {
                                var nArr = Array.CreateInstance(value.GetType(), cArr.Length + 1);
                                cArr.CopyTo(nArr, 0);
                                nArr.SetValue(value, cArr.Length);

                                // With no recorded parent the grown array can't be stored
                                // anywhere, so it is returned to the caller; otherwise it replaces
                                // the parent's property value.
                                if (parObj == null)
                                    return nArr;

                                parRef.SetValue(parObj, nArr);
                            }
                            else
                            {
                                parObj = cObj;
                                (cObj as Array).SetValue(value, iv);
                            }
                        }
                        else
                        {
                            cObj = (cObj as Array).GetValue(iv);
                        }
                        continue;
                    }

                    //list
                    if (cObj is IList)
                    {
                        if (isLeaf)
                        {
                            var l = (cObj as IList);

                            // As with arrays, any index at or beyond Count appends. Setting
                            // "Items:7" on a 3-item list adds the value at position 3.
                            if (l.Count <= iv)
                            {
                                l.Add(value);
                            }
                            else
                            {
                                l[iv] = value;
                            }

                            if (parObj == null)
                                return l;

                            parRef.SetValue(parObj, l);
                        }
                        else
                        {
                            parObj = cObj;
                            cObj = (cObj as IList)[iv];
                        }
                        continue;
                    }

                    //dictionary
                    if (cObj is IDictionary)
                    {
                        // The boxed int is used as the key, so a dictionary keyed by the string
                        // "0" is not addressed.
                        if (isLeaf)
                        {
                            (cObj as IDictionary)[iv] = value;
                        }
                        else
                        {
                            parObj = cObj;
                            cObj = (cObj as IDictionary)[iv];
                        }
                    }
                    // A numeric segment on any other type is ignored, and the walk continues with
                    // the same object.
                    continue;
                }

                var cid = cObj as IDictionary;

                if (cid != null)
                {
                    var isFound = false;
                    // Matching uses the same Equals scan as Get. At the leaf the entry's value is
                    // replaced; otherwise the walk descends into the entry.
                    foreach (var k in cid.Keys)
                    {
                        if (k.Equals(val))
                        {
                            if (isLeaf)
                            {
                                cid[k] = value;
                            }
                            else
                            {
                                parObj = cObj;
                                cObj = cid[k];
                            }

                            isFound = true;
                            break;
                        }
                    }

                    if (!isFound)
                    {
                        throw new Exception("Property '" + val + "' does not found.");
                    }

                    continue;
                }

                // When no public instance property matches, pInfo is null and every SetValue call
                // below becomes a no-op.
                var pInfo = cObj?.GetType().GetProperty(val, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

                if (isLeaf)
                {
                    var pInfoPropertyType = pInfo?.PropertyType;
                    // Special conversions apply only to generic or dictionary property types with
                    // a non-null value; everything else is assigned directly.
                    if (null != pInfoPropertyType && value != null && pInfoPropertyType.IsGenericType)
                    {
                        if (pInfoPropertyType.GetGenericTypeDefinition() == typeof(List<>))
                        {
                            var propType = pInfoPropertyType.GetGenericArguments()[0];
                            if (typeof(string) == propType)
                            {
                                // Any enumerable is accepted, keeping string items and JToken
                                // string values and dropping null, empty or whitespace items. For
                                // example, ["a", "", " b"] gives ["a", " b"]. A plain string
                                // enumerates as chars, which match neither case, so it gives an
                                // empty list.
                                if (value is IEnumerable enumerable)
                                {
                                    var listItems = new List<string>();

                                    foreach (var item in enumerable)
                                    {
                                        var itemStr = item as string ?? (item as JToken)?.Value<string>();
                                        if (!string.IsNullOrWhiteSpace(itemStr))
                                            listItems.Add(itemStr);
                                    }

                                    pInfo?.SetValue(cObj, listItems);
                                    continue;
                                }
                            }

                            // Reached for List<T> of any element type other than string, or when
                            // the value is not enumerable.
                            throw new Exception("Unhandled data type detected.");
                        }
                        else if (pInfoPropertyType.GetGenericTypeDefinition() == typeof(Nullable<>)
                            && pInfoPropertyType.GetGenericArguments()[0] == typeof(int))
                        {
                            // Parsing value.ToString() accepts an int, a numeric string or a JSON
                            // integer, so "42" and 42 both store 42. Any other text throws.
                            if (int.TryParse(value.ToString(), out int intValue))
                            {
                                pInfo?.SetValue(cObj, intValue);
                            }
                            else
                            {
                                throw new Exception("Unhandled data type detected.");
                            }
                        }
                        else if (pInfoPropertyType == typeof(Dictionary<string, string>))
                        {
                            // A value of the exact dictionary type is assigned as is and a JObject
                            // is converted. Any other value leaves the property unchanged without
                            // an error.
                            if (value.GetType() == pInfoPropertyType)
                                pInfo?.SetValue(cObj, value);
                            else if(value is JObject jObject) {
                                var dict = jObject.ToObject<Dictionary<string, string>>();
                                pInfo?.SetValue(cObj, dict);
                            }
                        }
                        else
                        {
                            // Other generic types are assigned directly, and reflection throws
                            // ArgumentException if the value's type does not fit.
                            pInfo?.SetValue(cObj, value);
                        }
                    }
                    else
                    {
                        pInfo?.SetValue(cObj, value);
                    }
                }
                else
                {
                    // The property and its owner are recorded so that a later array growth can
                    // write the replacement array back.
                    parRef = pInfo;
                    parObj = cObj;
                    cObj = pInfo?.GetValue(cObj, null);
                }
            }

            // Except for the early returns above, the caller gets back the same root it passed in,
            // modified in place.
            return obj;
        }
    }
}
