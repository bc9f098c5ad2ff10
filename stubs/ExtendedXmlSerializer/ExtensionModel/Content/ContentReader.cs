// Stand-in for ExtendedXmlSerializer's XML reader (library not served by NuGet): the root element must name the
// requested type in its namespace, as the real library demands; members are matched by element name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace ExtendedXmlSerializer.ExtensionModel.Content
{
    internal sealed class ContentReader
    {
        private readonly ISet<MemberInfo> _ignored;

        public ContentReader(ISet<MemberInfo> ignored)
        {
            _ignored = ignored;
        }

        public object Read(Type type, TextReader reader)
        {
            var root = XDocument.Load(reader).Root;
            var actual = TypeOf(root, null) ?? Names.Resolve(root.Name.Namespace, root.Name.LocalName);
            if (actual == null || !type.IsAssignableFrom(actual))
            {
                throw new InvalidOperationException($"The root element '{root.Name}' does not describe the type '{type.FullName}'.");
            }
            return Value(root, actual);
        }

        private static Type TypeOf(XElement element, Type declared)
        {
            var attribute = element.Attribute(Names.Exs + "type");
            if (attribute == null) return declared;
            var parts = attribute.Value.Split(':');
            var ns = parts.Length > 1 ? element.GetNamespaceOfPrefix(parts[0]) : element.GetDefaultNamespace();
            return Names.Resolve(ns, parts[parts.Length - 1]) ?? throw new InvalidOperationException($"Unknown type '{attribute.Value}'.");
        }

        private object Value(XElement element, Type declared)
        {
            var type = TypeOf(element, declared);
            var simple = Nullable.GetUnderlyingType(type) ?? type;
            if (Names.IsSimple(simple)) return Simple(element.Value, simple);

            if (Names.IsDictionary(type))
            {
                var dictionary = (IDictionary)Activator.CreateInstance(type);
                var args = type.IsGenericType ? type.GetGenericArguments() : new[] { typeof(object), typeof(object) };
                foreach (var item in element.Elements())
                {
                    var key = item.Elements().FirstOrDefault(e => e.Name.LocalName == "Key");
                    var value = item.Elements().FirstOrDefault(e => e.Name.LocalName == "Value");
                    if (key == null) continue;
                    dictionary[Value(key, args[0])] = value == null ? null : Value(value, args[1]);
                }
                return dictionary;
            }

            if (Names.IsList(type))
            {
                var itemType = Names.ItemType(type);
                var items = element.Elements().Select(e => Value(e, Names.Resolve(e.Name.Namespace, e.Name.LocalName) ?? itemType)).ToList();
                if (type.IsArray)
                {
                    var array = Array.CreateInstance(itemType, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type.IsInterface ? typeof(List<>).MakeGenericType(itemType) : type);
                foreach (var item in items) list.Add(item);
                return list;
            }

            var instance = Activator.CreateInstance(type, true);
            var members = Names.Members(type, _ignored).GroupBy(m => m.Name).ToDictionary(g => g.Key, g => g.First());
            foreach (var child in element.Elements())
            {
                if (members.TryGetValue(child.Name.LocalName, out var member))
                {
                    member.SetValue(instance, Value(child, member.PropertyType));
                }
            }
            return instance;
        }

        private static object Simple(string text, Type type)
        {
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(bool)) return bool.Parse(text);
            if (type == typeof(Guid)) return Guid.Parse(text);
            if (type == typeof(TimeSpan)) return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(DateTimeOffset)) return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
