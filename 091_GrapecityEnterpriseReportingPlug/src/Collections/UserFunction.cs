/*
 * Stores user function source code per language as UTF-8 JSON, and builds documentation for it
 * from the source. MakeUserFunction scans the source for lines starting with three slashes (C#) or
 * three apostrophes (Visual Basic). It joins their text inside a root element and parses it as
 * XML. Each named function element becomes a documentation entry with one description per culture
 * child. The entity converts between the byte column and the user function, like the export
 * template entity.
 */
using System.Text.RegularExpressions;
using System.Text;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace Grapecity.Enterprise.Reporting.Plugin.Collections
{

    public enum Language
    {
        CSharp,
        VisualBasic
    }

    [TableName("UserFunction")]
    [RowAccessControl]
    class UserFunctionEntity
    {
        [Mapped]
        byte[] Data;

        /// <summary>
        /// Returns null when nothing is stored; the id argument overrides any Id held in the stored
        /// JSON.
        /// </summary>
        public UserFunction GetData(string id)
        {
            if (Data == null)
            {
                return null;
            }

            var str = System.Text.Encoding.UTF8.GetString(Data);
            var userFunction = JsonSerializer.Deserialize<UserFunction>(str);
            userFunction.Id = id;
            return userFunction;
        }
        public void SetData(UserFunction dto)
        {
            if (dto == null)
            {
                Data = null;
                return;
            }

            var str = JsonSerializer.Serialize(dto);
            Data = System.Text.Encoding.UTF8.GetBytes(str);
        }
    }

    public class UserFunction
    {
        public string Id { get; set; }
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public Language Language { get; set; }
        public string SourceCode { get; set; }
        public UserFunctionDocumentation[] Descriptions { get; set; }

        /// <summary>
        /// Descriptions are computed only here, so setting SourceCode later leaves them stale until
        /// the function is rebuilt through this method.
        /// </summary>
        public static UserFunction MakeUserFunction(string id, string sourceCode, Language language)
        {
            var descriptions = ExtractDescriptions(sourceCode, language);
            return new UserFunction
            {
                Id = id,
                SourceCode = sourceCode,
                Language = language,
                Descriptions = descriptions
            };
        }

        /// <summary>
        /// Multiline lets ^ and $ match at each line; group 2 is the rest of the line after the
        /// marker, so "    /// &lt;function name=\"F\"&gt;" yields "&lt;function name=\"F\"&gt;".
        /// </summary>
        static Regex _matchCSharpComment = new Regex(@"^[\t ]*([\/]{3})(.+)$", RegexOptions.Multiline);
        /// <summary>
        /// Same shape as the C# pattern, with three apostrophes as the marker.
        /// </summary>
        static Regex _matchVisualBasicComment = new Regex(@"^[\t ]*([']{3})(.+)$", RegexOptions.Multiline);

        private static UserFunctionDocumentation[] ExtractDescriptions(string sourceCode, Language language)
        {
            // Every language other than CSharp uses the Visual Basic pattern.
            var reg = language == Language.CSharp ? _matchCSharpComment : _matchVisualBasicComment;
            StringBuilder sb = new StringBuilder();
            // The root wrapper lets several top-level function elements, and stray text between
            // them, parse as one XML document.
            sb.AppendLine("<root>");
            foreach (Match match in reg.Matches(sourceCode))
            {
                if (match.Success)
                {
                    // Trim removes the indentation and a trailing carriage return, which the dot
                    // in the pattern can match on CRLF lines.
                    sb.AppendLine(match.Groups[2].ToString().Trim());
                }
            }
            sb.AppendLine("</root>");

            var result = new List<UserFunctionDocumentation>();

            XElement xroot;
            // Malformed markup in the comment lines gives an empty documentation array instead of
            // an exception.
            try
            {
                xroot = XElement.Parse(sb.ToString());
            }
            catch(XmlException)
            {
                return result.ToArray();
            }
            // Only direct function children of the root are read; any other element is ignored.
            foreach (var xfunc in xroot.Elements("function"))
            {
                var funcName = xfunc.Attribute("name")?.Value;
                // A function without a name attribute is dropped together with its cultures.
                if (!string.IsNullOrEmpty(funcName))
                {
                    var descriptionCultures = new List<UserFunctionDescription>();
                    foreach (var xcul in xfunc.Elements("culture"))
                    {
                        if (xcul != null)
                        {
                            // A missing attribute or element leaves that field null; the culture
                            // entry is still added.
                            var culture = xcul.Attribute("code")?.Value;
                            var label = xcul.Element("label")?.Value;
                            var syntax = xcul.Element("syntax")?.Value;
                            var description = xcul.Element("description")?.Value;
                            var example = xcul.Element("example")?.Value;

                            descriptionCultures.Add(new UserFunctionDescription
                            {
                                Culture = culture,
                                Label = label,
                                Syntax = syntax,
                                Description = description,
                                Example = example
                            });
                        }
                    }

                    // A named function with no culture children is still listed, with an empty
                    // description array.
                    result.Add(new UserFunctionDocumentation
                    {
                        Name = funcName,
                        Descriptions = descriptionCultures.ToArray()
                    });
                }
            }

            return result.ToArray();
        }
    }

    public class UserFunctionDocumentation
    {
        public string Name { get; set; }
        public UserFunctionDescription[] Descriptions { get; set; }
    }
}
