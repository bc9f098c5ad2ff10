// Stand-in for ExtendedXmlSerializer's XML writer (library not served by NuGet): members as elements, lists as items,
// a type attribute where the value's type differs from the member's type, null members left out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace ExtendedXmlSerializer.ExtensionModel.Xml
{
    internal sealed class ContentWriter
    {
        private readonly ISet<MemberInfo> _ignored;
        private readonly Dictionary<XNamespace, string> _prefixes = new Dictionary<XNamespace, string>();

        public ContentWriter(ISet<MemberInfo> ignored)
        {
            _ignored = ignored;
        }

        public string Write(XmlWriterSettings settings, object instance)
        {
            _prefixes.Clear();
            var type = instance.GetType();
            var ns = Names.Of(type);
            var root = new XElement(ns + Names.LocalName(type));
            Fill(root, ns, instance, type);
            root.Add(new XAttribute(XNamespace.Xmlns + "exs", Names.Exs.NamespaceName));
            root.Add(new XAttribute(XNamespace.Xmlns + "sys", Names.System.NamespaceName));
            foreach (var prefix in _prefixes) root.Add(new XAttribute(XNamespace.Xmlns + prefix.Value, prefix.Key.NamespaceName));

            var encoding = settings?.Encoding ?? Encoding.UTF8;
            using var stream = new MemoryStream();
            using (var writer = XmlWriter.Create(stream, settings ?? new XmlWriterSettings()))
            {
                new XDocument(root).Save(writer);
            }
            return encoding.GetString(stream.ToArray()).TrimStart('\uFEFF');
        }

        private void Fill(XElement element, XNamespace ns, object value, Type declared)
        {
            var type = value.GetType();
            if (type != declared && !(Nullable.GetUnderlyingType(declared) == type))
            {
                element.Add(new XAttribute(Names.Exs + "type", TypeReference(type)));
            }

            if (Names.IsSimple(type))
            {
                element.Value = Text(value);
            }
            else if (Names.IsDictionary(type))
            {
                var dictionary = (IDictionary)value;
                var args = type.IsGenericType ? type.GetGenericArguments() : new[] { typeof(object), typeof(object) };
                foreach (DictionaryEntry entry in dictionary)
                {
                    var item = new XElement(Names.System + "Item");
                    var key = new XElement(ns + "Key");
                    Fill(key, ns, entry.Key, args[0]);
                    item.Add(key);
                    if (entry.Value != null)
                    {
                        var itemValue = new XElement(ns + "Value");
                        Fill(itemValue, ns, entry.Value, args[1]);
                        item.Add(itemValue);
                    }
                    element.Add(item);
                }
            }
            else if (Names.IsList(type))
            {
                var itemType = Names.ItemType(type);
                foreach (var entry in (IEnumerable)value)
                {
                    if (entry == null) continue;
                    var item = new XElement(Names.Of(itemType) + Names.LocalName(itemType));
                    Fill(item, ns, entry, itemType);
                    element.Add(item);
                }
            }
            else
            {
                foreach (var member in Names.Members(type, _ignored))
                {
                    var memberValue = member.GetValue(value);
                    if (memberValue == null) continue;
                    var child = new XElement(ns + member.Name);
                    Fill(child, ns, memberValue, member.PropertyType);
                    element.Add(child);
                }
            }
        }

        private string TypeReference(Type type)
        {
            var ns = Names.Of(type);
            if (!_prefixes.TryGetValue(ns, out var prefix))
            {
                prefix = "ns" + (_prefixes.Count + 1);
                _prefixes[ns] = prefix;
            }
            return prefix + ":" + Names.LocalName(type);
        }

        private static string Text(object value)
        {
            return value switch
            {
                bool b => b ? "true" : "false",
                DateTime d => d.ToString("o", CultureInfo.InvariantCulture),
                IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                _ => value.ToString()
            };
        }
    }
}
