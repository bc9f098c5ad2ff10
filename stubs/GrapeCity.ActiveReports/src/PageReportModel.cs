// Stand-in for GrapeCity.ActiveReports.PageReportModel and Rdl.Persistence (the maker's report
// definition model): a report definition is the RDL XML itself; each model object reads and
// writes its own element, so what is changed is saved back by ToRdlString.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GrapeCity.ActiveReports.PageReportModel
{
    public enum TargetDeviceKind
    {
        HTML5
    }

    public enum ReportParameterDataType
    {
        String,
        Boolean,
        DateTime,
        Integer,
        Float
    }

    public enum UsedInQueryType
    {
        Auto,
        True,
        False
    }

    /// <summary>
    /// An RDL expression: "=..." is an expression, anything else a literal.
    /// </summary>
    public class ExpressionInfo
    {
        public ExpressionInfo(string expression)
        {
            Expression = expression;
        }

        public string Expression { get; }

        public static implicit operator ExpressionInfo(string expression) => new ExpressionInfo(expression);

        public static explicit operator string(ExpressionInfo expression) => expression?.Expression;

        public static ExpressionInfo FromString(string expression) => new ExpressionInfo(expression);

        public override string ToString() => Expression;

        /// <summary>
        /// The value of a literal or of a constant expression (a quoted string, a number, True or
        /// False, Nothing); any other expression gives its text (or null when nullIfNotConst).
        /// </summary>
        public object EvalConst(bool nullIfNotConst = false)
        {
            if (Expression == null || !Expression.StartsWith("="))
            {
                return Expression;
            }
            var body = Expression.Substring(1).Trim();
            if (body.Length >= 2 && body[0] == '"' && body[^1] == '"')
            {
                return body.Substring(1, body.Length - 2).Replace("\"\"", "\"");
            }
            if (long.TryParse(body, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l)) return l;
            if (double.TryParse(body, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return d;
            if (bool.TryParse(body, out var b)) return b;
            if (string.Equals(body, "Nothing", StringComparison.OrdinalIgnoreCase)) return null;
            return nullIfNotConst ? null : Expression;
        }

        public string EvalConstString() => Convert.ToString(EvalConst(), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Base of the model objects: a view over one element of the definition.
    /// </summary>
    public abstract class ReportElement
    {
        protected ReportElement(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; }

        protected XName N(string localName) => Element.Name.Namespace + localName;

        protected XElement Child(string localName) => Element.Element(N(localName));

        protected string Get(string localName) => Child(localName)?.Value;

        protected void Set(string localName, string value)
        {
            var child = Child(localName);
            if (child == null)
            {
                Element.Add(new XElement(N(localName), value));
            }
            else
            {
                child.Value = value ?? string.Empty;
            }
        }

        protected bool GetBool(string localName) => bool.TryParse(Get(localName), out var b) && b;

        protected ExpressionInfo GetExpression(string localName) => Child(localName) is XElement e ? new ExpressionInfo(e.Value) : null;
    }

    public class CustomPropertyDefinition : ReportElement
    {
        internal CustomPropertyDefinition(XElement element) : base(element) { }

        public string Name => Get("Name");

        public string Value => Get("Value");
    }

    /// <summary>
    /// The report's custom properties; Remove takes the property out of the definition.
    /// </summary>
    public class CustomPropertyCollection : IEnumerable<CustomPropertyDefinition>
    {
        private readonly List<CustomPropertyDefinition> _items;

        internal CustomPropertyCollection(IEnumerable<CustomPropertyDefinition> items)
        {
            _items = items.ToList();
        }

        public bool Remove(CustomPropertyDefinition item)
        {
            item.Element.Remove();
            return _items.Remove(item);
        }

        public IEnumerator<CustomPropertyDefinition> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CodeClass : ReportElement
    {
        internal CodeClass(XElement element) : base(element) { }

        public string ClassName => Get("ClassName");

        public string InstanceName => Get("InstanceName");
    }

    public class ConnectionProperties : ReportElement
    {
        internal ConnectionProperties(XElement element) : base(element) { }

        public string DataProvider { get => Get("DataProvider"); set => Set("DataProvider", value); }

        public ExpressionInfo ConnectString { get => GetExpression("ConnectString") ?? new ExpressionInfo(string.Empty); set => Set("ConnectString", value?.Expression); }

        public string Prompt { get => Get("Prompt"); set => Set("Prompt", value); }
    }

    public class DataSource : ReportElement
    {
        internal DataSource(XElement element) : base(element) { }

        public string Name => (string)Element.Attribute("Name");

        public ConnectionProperties ConnectionProperties => new ConnectionProperties(Child("ConnectionProperties") ?? AddChild("ConnectionProperties"));

        private XElement AddChild(string localName)
        {
            var e = new XElement(N(localName));
            Element.Add(e);
            return e;
        }
    }

    public class Query : ReportElement
    {
        internal Query(XElement element) : base(element) { }

        public string DataSourceName => Get("DataSourceName") ?? string.Empty;

        public ExpressionInfo CommandText { get => GetExpression("CommandText"); set => Set("CommandText", value?.Expression); }

        public IList<QueryParameter> QueryParameters => (Child("QueryParameters")?.Elements(N("QueryParameter")) ?? Enumerable.Empty<XElement>()).Select(e => new QueryParameter(e)).ToList();
    }

    public class QueryParameter : ReportElement
    {
        internal QueryParameter(XElement element) : base(element) { }

        public string Name => (string)Element.Attribute("Name");

        public ExpressionInfo Value => GetExpression("Value");
    }

    public class DataSet : ReportElement
    {
        internal DataSet(XElement element) : base(element) { }

        public string Name => (string)Element.Attribute("Name");

        public Query Query => new Query(Child("Query") ?? new XElement(N("Query")));
    }

    public class DataSetReference : ReportElement
    {
        internal DataSetReference(XElement element) : base(element) { }

        public string DataSetName => Get("DataSetName");

        public string LabelField => Get("LabelField");

        public string ValueField => Get("ValueField");
    }

    public class ParameterValueDefinition : ReportElement
    {
        internal ParameterValueDefinition(XElement element) : base(element) { }

        public ExpressionInfo Label => GetExpression("Label") ?? GetExpression("Value");

        public ExpressionInfo Value => GetExpression("Value");
    }

    public class ValidValues : ReportElement
    {
        internal ValidValues(XElement element) : base(element) { }

        public DataSetReference DataSetReference => Child("DataSetReference") is XElement e ? new DataSetReference(e) : null;

        public IList<ParameterValueDefinition> ParameterValues => (Child("ParameterValues")?.Elements(N("ParameterValue")) ?? Enumerable.Empty<XElement>()).Select(e => new ParameterValueDefinition(e)).ToList();
    }

    public class DefaultValue : ReportElement
    {
        internal DefaultValue(XElement element) : base(element) { }

        public DataSetReference DataSetReference => Child("DataSetReference") is XElement e ? new DataSetReference(e) : null;

        public IList<ExpressionInfo> Values => (Child("Values")?.Elements(N("Value")) ?? Enumerable.Empty<XElement>()).Select(e => new ExpressionInfo(e.Value)).ToList();
    }

    public class ReportParameter : ReportElement
    {
        internal ReportParameter(XElement element) : base(element) { }

        public string Name => (string)Element.Attribute("Name");

        public ReportParameterDataType DataType => Enum.TryParse<ReportParameterDataType>(Get("DataType"), true, out var t) ? t : ReportParameterDataType.String;

        public bool AllowBlank => GetBool("AllowBlank");

        public bool Nullable => GetBool("Nullable");

        public bool MultiValue => GetBool("MultiValue");

        public bool Multiline => GetBool("Multiline");

        public bool Hidden => GetBool("Hidden");

        public bool DateOnly => GetBool("DateOnly");

        public UsedInQueryType UsedInQuery => Enum.TryParse<UsedInQueryType>(Get("UsedInQuery"), true, out var u) ? u : UsedInQueryType.Auto;

        public string Prompt => Get("Prompt");

        public ValidValues ValidValues => Child("ValidValues") is XElement e ? new ValidValues(e) : null;

        public DefaultValue DefaultValue => Child("DefaultValue") is XElement e ? new DefaultValue(e) : null;

        public ExpressionInfo SelectAllValue => GetExpression("SelectAllValue");
    }

    public class ReportParameterCollection : List<ReportParameter>
    {
        internal ReportParameterCollection(IEnumerable<ReportParameter> items) : base(items) { }
    }

    public class Report : IDisposable
    {
        private readonly XDocument _document;

        internal Report(XDocument document)
        {
            _document = document;
        }

        private XElement Root => _document.Root;

        private XName N(string localName) => Root.Name.Namespace + localName;

        private IEnumerable<XElement> Items(string collection, string item) =>
            Root.Element(N(collection))?.Elements(N(item)) ?? Enumerable.Empty<XElement>();

        public string Name
        {
            get => (string)Root.Attribute("Name") ?? Root.Element(N("Name"))?.Value;
            set => Root.SetAttributeValue("Name", value);
        }

        public string Code => Root.Element(N("Code"))?.Value;

        public IList<CodeClass> Classes => Items("Classes", "Class").Select(e => new CodeClass(e)).ToList();

        public CustomPropertyCollection CustomProperties => new CustomPropertyCollection(Items("CustomProperties", "CustomProperty").Select(e => new CustomPropertyDefinition(e)));

        public ReportParameterCollection ReportParameters => new ReportParameterCollection(Items("ReportParameters", "ReportParameter").Select(e => new ReportParameter(e)));

        public IList<DataSource> DataSources => Items("DataSources", "DataSource").Select(e => new DataSource(e)).ToList();

        public IList<DataSet> DataSets => Items("DataSets", "DataSet").Select(e => new DataSet(e)).ToList();

        /// <summary>
        /// A fixed-page report lays its body out on fixed pages (FixedPage element).
        /// </summary>
        public bool IsFixedPageReport => Root.Descendants().Any(e => e.Name.LocalName == "FixedPage");

        public string ToRdlString(ResourceLocator resourceLocator = null) => _document.ToString();

        public void Dispose()
        {
        }
    }
}

namespace GrapeCity.ActiveReports.Rdl.Persistence
{
    using GrapeCity.ActiveReports.PageReportModel;

    public static class PersistenceFilter
    {
        /// <summary>
        /// Reads a report definition (RDL/RDLX XML).
        /// </summary>
        public static Report Load(TextReader reader, ResourceLocator resourceLocator = null, bool throwOnError = false)
        {
            var document = XDocument.Load(reader);
            if (document.Root?.Name.LocalName != "Report")
            {
                throw new InvalidDataException("Not a report definition.");
            }
            return new Report(document);
        }
    }
}
