/*
 * Json.NET contract resolver that drops empty or null list properties from output. Any property
 * whose type name contains "List", such as List`1 or IList`1, is read through dynamic and written
 * only when it is non-null with a Count above zero. Arrays and every other type pass this check.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    internal class RemoveEmptyListContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            property.ShouldSerialize = obj =>
            {
                if (property.PropertyType.Name.Contains("List"))
                {
                    dynamic val = property.ValueProvider.GetValue(obj);
                    if (val == null) return false;
                    return val.Count > 0;
                }
                else
                {
                    return true;
                }
            };
            return property;
        }
    }
}
