// Stand-in for ExtendedXmlSerializer's naming rules (library not served by NuGet): how types and members map to XML names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace ExtendedXmlSerializer.ExtensionModel
{
    internal static class Names
    {
        public static readonly XNamespace System = "https://extendedxmlserializer.github.io/system";
        public static readonly XNamespace Exs = "https://extendedxmlserializer.github.io/v2";

        public static XNamespace Of(Type type)
        {
            if (IsSimple(type) || type == typeof(object) || type.Namespace == "System") return System;
            return $"clr-namespace:{type.Namespace};assembly={type.Assembly.GetName().Name}";
        }

        public static string LocalName(Type type)
        {
            if (IsDictionary(type)) return "Item";
            var name = type.Name;
            var tick = name.IndexOf('`');
            return tick < 0 ? name : name.Substring(0, tick);
        }

        public static Type Resolve(XNamespace ns, string localName)
        {
            var text = ns.NamespaceName;
            if (!text.StartsWith("clr-namespace:")) return null;
            var parts = text.Substring("clr-namespace:".Length).Split(";assembly=");
            var fullName = parts[0] + "." + localName;
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (parts.Length > 1)
            {
                var byName = assemblies.FirstOrDefault(a => a.GetName().Name == parts[1]);
                if (byName == null)
                {
                    try { byName = Assembly.Load(parts[1]); } catch { }
                }
                if (byName != null) assemblies = new[] { byName };
            }
            return assemblies.Select(a => a.GetType(fullName, false)).FirstOrDefault(t => t != null);
        }

        public static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid);
        }

        public static bool IsDictionary(Type type) => typeof(IDictionary).IsAssignableFrom(type);

        public static bool IsList(Type type) => !IsSimple(type) && !IsDictionary(type) && typeof(IList).IsAssignableFrom(type);

        public static Type ItemType(Type listType)
        {
            if (listType.IsArray) return listType.GetElementType();
            var generic = listType.GetInterfaces().Concat(new[] { listType })
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>));
            return generic?.GetGenericArguments()[0] ?? typeof(object);
        }

        public static IEnumerable<PropertyInfo> Members(Type type, ISet<MemberInfo> ignored)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0
                            && p.GetMethod.IsPublic && p.SetMethod.IsPublic
                            && !ignored.Contains(p)
                            && !(p.DeclaringType.IsGenericType && ignored.Contains(p.DeclaringType.GetGenericTypeDefinition().GetProperty(p.Name))));
        }
    }
}
