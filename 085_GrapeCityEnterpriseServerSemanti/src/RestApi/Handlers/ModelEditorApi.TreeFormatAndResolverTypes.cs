/*
 * Holds helpers for a model editor. EntityTreeBuilder turns an entity's roles and attributes into
 * tree nodes, marking expandable nodes "closed" and building slash-separated paths. FormatProvider
 * lists display-format choices per attribute data type, with labels rendered in the user's
 * culture. LookupItem is a value-equality key. InMemoryModelResolver serializes a semantic model
 * once into memory and serves that stream. LancerServiceProviderImpl adapts the server's user
 * context provider to the semantic-modeling service and user-context interfaces.
 */
using GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Claims;
using GrapeCity.DataModel.RelationalProvider;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.SemanticProvider;
using GrapeCity.DataModel.SemanticProvider.Extensibility;
using GrapeCity.Enterprise.Server.Semantic.Extensibility.Documents;
using GrapeCity.Enterprise.Server.Semantic.Extensibility.Security;
using GrapeCity.Enterprise.Server.Semantic.Management;
using GrapeCity.Enterprise.Server.Semantic.Management.Data;
using GrapeCity.Enterprise.Server.Semantic.Management.Resources;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Data;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;
using GrapeCity.Enterprise.Storage.Facade;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;
using DataType = GrapeCity.DataModel.SemanticModeling.Definition.DataType;
using Role = GrapeCity.DataModel.SemanticModeling.Definition.Role;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Handlers
{
    public sealed partial class ModelEditorApi : IModelEditorApi
    {
        private sealed partial class EntityTreeBuilder
        {
            /// <summary>
            /// Finds the entity by id and views its hierarchy with '/' as the separator. It returns
            /// role nodes for the given path first, then that level's attribute nodes. For example,
            /// path "" becomes "&lt;BaseEntity&gt;", and a role whose relative Path is "Orders"
            /// gets the node path "&lt;BaseEntity&gt;/Orders".
            /// </summary>
            private IEnumerable<EntityTreeElement> GetEntityData(string path, Guid entityId)
            {
                var entity = _model.FindItem<Entity>(entityId);
                var dataFactory = new EntityHierarchyDataFactory(entity);
                var dataSourceView = new EntityHierarchicalDataSourceView(dataFactory, '/');

                // A null or empty path means the root, so Seek and Select always get a path and
                // every node path starts with this token.
                if (string.IsNullOrEmpty(path))
                {
                    path = "<BaseEntity>";
                }

                var result = new List<EntityTreeElement>();
                // Seek yields the data at the path, whose Entity supplies the attributes; Select
                // yields the child roles listed below.
                var entityTreeData = dataSourceView.Seek(path);
                var rolesData = dataSourceView.Select(path);

                // A role node is "closed" when it has children, so the client can expand it. It is
                // styled hidden if its target entity or its parent role is hidden.
                foreach (var relData in rolesData.Where(r => IsPermittedRole(r)))
                {
                    result.Add
                    (
                    new EntityTreeElement
                    {
                        Data = relData.Name,
                        State = relData.Children.Any() ? "closed" : string.Empty,
                        Attribute = new EntityTreeElementAttribute
                        {
                            Id = relData.Name,
                            Name = relData.Name,
                            Path = path + "/" + relData.Path,
                            Type = "role-single",
                            CssClass = !relData.Entity.Hidden && !(relData.ParentRole != null && relData.ParentRole.Hidden) ? "normal" : "hidden",
                        }
                    }
                    );
                }
                // Attributes follow roles and pass AttributeFilter when one is set. The trailing
                // "/" lets ToTreeElement append the attribute id, giving a path such as
                // "<BaseEntity>/Orders/" followed by the id.
                result.AddRange(SemanticModelDataSource.SelectAttributes(entityTreeData.Entity, false).Where(attribute => AttributeFilter == null || AttributeFilter(attribute)).Select(attribute => ToTreeElement(path + "/", attribute)));

                return result;
            }

            /// <summary>
            /// When RoleFilter is set it alone decides; otherwise only roles with cardinality One
            /// or OneOrMore are shown and every other cardinality is dropped.
            /// </summary>
            private bool IsPermittedRole(EntityHierarchyData data)
            {
                Role role = data.ParentRole;
                if (RoleFilter != null)
                {
                    return RoleFilter(role);
                }

                return role.Cardinality == Cardinality.One || role.Cardinality == Cardinality.OneOrMore;
            }

            /// <summary>
            /// Builds one attribute node. Variations pass the same AttributeFilter, and the node is
            /// "closed" only if at least one survives, otherwise "leaf". The type string joins the
            /// data type in lower case, so an aggregate Integer gives
            /// "attribute-aggregate-integer".
            /// </summary>
            private EntityTreeElement ToTreeElement(string prefix, Attribute attribute)
            {
                Attribute[] variations = null;
                if (attribute.Variations != null && attribute.Variations.Count > 0)
                {
                    variations = attribute.Variations.Where(variation => AttributeFilter == null || AttributeFilter(variation)).ToArray();
                }
                // False both when the attribute has no variations and when the filter removed all
                // of them.
                bool isNode = variations != null && variations.Length > 0;

                var result = new EntityTreeElement
                {
                    Data = attribute.Name,
                    State = isNode ? "closed" : "leaf",
                    Attribute = new EntityTreeElementAttribute
                    {
                        Id = attribute.Id.ToString(),
                        Path = prefix + attribute.Id,
                        Type = "attribute-" + (attribute.IsAggregate ? "aggregate-" : string.Empty) + attribute.DataType.ToString().ToLower(),
                        Name = attribute.Name,
                        CssClass = attribute.Hidden ? "hidden" : "normal"
                    }
                };

                if (isNode)
                {
                    // Variations reuse the parent's prefix, so their paths sit beside the parent's
                    // rather than under it. The Select is deferred and runs only when Children is
                    // enumerated.
                    result.Children = variations.Select(x => ToTreeElement(prefix, x));
                }

                return result;
            }
        }

        /// <summary>
        /// Builds its format mappings once per instance for the given culture and reuses them for
        /// every GetFormats call.
        /// </summary>
        private sealed class FormatProvider
        {
            private readonly Mappings _mappings;

            public FormatProvider(CultureInfo userCultureInfo)
            {
                _mappings = new Mappings(userCultureInfo);
            }

            /// <summary>
            /// Iterator that yields lazily by data type. Integer and Long get general, number, the
            /// four currencies, percentage and scientific. Date gets general plus the date and time
            /// formats. Any gets the date/time set followed by the numeric set. Every other type
            /// gets only General.
            /// </summary>
            public IEnumerable<AttributeFormatMapping> GetFormats(DataType attributeDataType)
            {
                switch (attributeDataType)
                {
                    case DataType.Integer:
                    case DataType.Long:
                        yield return _mappings.General;
                        yield return _mappings.Number;
                        yield return _mappings.CurrencyUSD;
                        yield return _mappings.CurrencyEUR;
                        yield return _mappings.CurrencyGBP;
                        yield return _mappings.CurrencyJPY;
                        yield return _mappings.Percentage;
                        yield return _mappings.Scientific;
                        yield break;
                    case DataType.Date:
                        yield return _mappings.General;
                        yield return _mappings.ShortDate;
                        yield return _mappings.LongDate;
                        yield return _mappings.ShortTime;
                        yield return _mappings.LongTime;
                        yield break;
                    // Boolean yields an empty sequence, so no format choice is offered.
                    case DataType.Boolean:
                        yield break;
                    case DataType.Any:
                        yield return _mappings.General;
                        yield return _mappings.ShortDate;
                        yield return _mappings.LongDate;
                        yield return _mappings.ShortTime;
                        yield return _mappings.LongTime;
                        yield return _mappings.General;
                        yield return _mappings.Number;
                        yield return _mappings.CurrencyUSD;
                        yield return _mappings.CurrencyEUR;
                        yield return _mappings.CurrencyGBP;
                        yield return _mappings.CurrencyJPY;
                        yield return _mappings.Percentage;
                        yield return _mappings.Scientific;
                        yield break;
                    default:
                        yield return _mappings.General;
                        yield break;
                }
            }

            /// <summary>
            /// Pairs each label with a format string. The date, time and scientific labels are
            /// format templates filled with a fixed sample value in the user's culture, so the
            /// label shows an example; the other labels are used as they are.
            /// </summary>
            private class Mappings
            {
                private readonly CultureInfo _culture;
                /// <summary>
                /// A fixed sample moment used only to render the date and time labels.
                /// </summary>
                private readonly DateTime _sampleDate = new DateTime(2010, 1, 15, 10, 0, 0);

                public Mappings(CultureInfo culture)
                {
                    _culture = culture;
                    General = new AttributeFormatMapping(SR.AttributeFormat_General, Formats.General);
                    Number = new AttributeFormatMapping(SR.AttributeFormat_Number, Formats.Number);
                    CurrencyUSD = new AttributeFormatMapping(SR.AttributeFormat_Currency_USD, Formats.CurrencyUsd);
                    CurrencyEUR = new AttributeFormatMapping(SR.AttributeFormat_Currency_EUR, Formats.CurrencyEur);
                    CurrencyGBP = new AttributeFormatMapping(SR.AttributeFormat_Currency_GBP, Formats.CurrencyGbp);
                    CurrencyJPY = new AttributeFormatMapping(SR.AttributeFormat_Currency_JPY, Formats.CurrencyJpy);
                    ShortDate = new AttributeFormatMapping(string.Format(_culture, SR.AttributeFormat_ShortDate, _sampleDate), Formats.ShortDate);
                    LongDate = new AttributeFormatMapping(string.Format(_culture, SR.AttributeFormat_LongDate, _sampleDate), Formats.LongDate);
                    ShortTime = new AttributeFormatMapping(string.Format(_culture, SR.AttributeFormat_ShortTime, _sampleDate), Formats.ShortTime);
                    LongTime = new AttributeFormatMapping(string.Format(_culture, SR.AttributeFormat_LongTime, _sampleDate), Formats.LongTime);
                    Percentage = new AttributeFormatMapping(SR.AttributeFormat_Percentage, Formats.Percentage);
                    // The scientific label is rendered from a fixed float sample using the same
                    // culture.
                    Scientific = new AttributeFormatMapping(string.Format(_culture, SR.AttributeFormat_Scientific, 1234567890f), Formats.Scientific);
                }

                public AttributeFormatMapping General { get; }

                public AttributeFormatMapping Number { get; }

                public AttributeFormatMapping CurrencyUSD { get; }

                public AttributeFormatMapping CurrencyEUR { get; }

                public AttributeFormatMapping CurrencyGBP { get; }

                public AttributeFormatMapping CurrencyJPY { get; }

                public AttributeFormatMapping ShortDate { get; }

                public AttributeFormatMapping LongDate { get; }

                public AttributeFormatMapping ShortTime { get; }

                public AttributeFormatMapping LongTime { get; }

                public AttributeFormatMapping Percentage { get; }

                public AttributeFormatMapping Scientific { get; }
            }

            /// <summary>
            /// "g", "N", "d", "D", "t", "T", "P" and "E" are standard .NET format specifiers. The
            /// currency strings are custom numeric formats with the symbol as a quoted literal and
            /// two decimals. For example, 5 becomes "$5.00" with CurrencyUsd and "5.00 €" with
            /// CurrencyEur; the decimal separator comes from the culture at formatting time.
            /// </summary>
            internal static class Formats
            {
                public const string General = "g";

                public const string Number = "N";

                public const string CurrencyUsd = "'$'0.00";

                public const string CurrencyEur = @"0.00 '€'";

                public const string CurrencyGbp = "'£'0.00";

                public const string CurrencyJpy = "'¥'0.00";

                public const string ShortDate = "d";

                public const string LongDate = "D";

                public const string ShortTime = "t";

                public const string LongTime = "T";

                public const string Percentage = "P";

                public const string Scientific = "E";
            }
        }

        /// <summary>
        /// A value key: two items are equal when IsSpecial matches and the values are equal under
        /// object.Equals. The hash code follows the same fields, so items work as dictionary or set
        /// keys.
        /// </summary>
        private class LookupItem
        {
            public LookupItem(bool isSpecial, object value)
            {
                IsSpecial = isSpecial;
                Value = value;
            }

            public bool IsSpecial { get; private set; }

            public object Value { get; private set; }

            public override int GetHashCode()
            {
                // A null Value adds nothing, so such items hash on IsSpecial alone, in line with
                // Equals treating two null values as equal.
                int result = 136771 + IsSpecial.GetHashCode();
                if (Value != null)
                {
                    result += Value.GetHashCode();
                }
                return result;
            }

            public override bool Equals(object obj)
            {
                var other = obj as LookupItem;
                // The static object.Equals counts two nulls as equal and otherwise calls the first
                // value's Equals.
                return other != null && IsSpecial == other.IsSpecial && Equals(Value, other.Value);
            }
        }

        /// <summary>
        /// Serves a semantic model from memory. Resolve ignores the connection string and returns
        /// the same stream instance on every call. Fallback is null, so no other resolver is
        /// consulted, and UpdateDataSource does nothing.
        /// </summary>
        private class InMemoryModelResolver : ISemanticModelResolver
        {
            private readonly MemoryStream _modelStream;

            public InMemoryModelResolver(SemanticModel model)
            {
                // Rejects null before the definition is built, so the stream always holds a saved
                // model.
                if (model == null) throw new ArgumentNullException("model");

                var modelDefinition = new SemanticModelDefinition(model);
                modelDefinition.Save(_modelStream = new MemoryStream());
                // Save leaves the position at the end; rewinding lets the first reader start at
                // the beginning instead of seeing no data.
                _modelStream.Seek(0, SeekOrigin.Begin);
            }

            public ISemanticModelResolver Fallback
            {
                get { return null; }
            }

            public Stream Resolve(string connectionString)
            {
                return _modelStream;
            }

            public void UpdateDataSource(DataSource dataSource, ISemanticModelResolverContext context)
            {
            }
        }

        /// <summary>
        /// Implements both semantic-modeling interfaces itself. Get&lt;T&gt; returns this instance
        /// for either of those two interface types. User contexts are fetched from the wrapped
        /// server-side provider.
        /// </summary>
        private class LancerServiceProviderImpl : GrapeCity.DataModel.SemanticModeling.Extensibility.IServiceProvider, GrapeCity.DataModel.SemanticModeling.Extensibility.IUserContextProvider
        {
            private GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing.IUserContextProvider _provider;

            public LancerServiceProviderImpl(GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing.IUserContextProvider cyravexProvider)
            {
                _provider = cyravexProvider;
            }

            public T Get<T>() where T : class
            {
                if (typeof(T) == typeof(GrapeCity.DataModel.SemanticModeling.Extensibility.IUserContextProvider))
                {
                    return this as T;
                }
                else if (typeof(T) == typeof(GrapeCity.DataModel.SemanticModeling.Extensibility.IServiceProvider))
                {
                    return this as T;
                }
                // For any other requested type this is null, since T is constrained to a reference
                // type.
                return default(T);
            }

            /// <summary>
            /// Asks the wrapped provider on each call and wraps the result in a new adapter, so the
            /// context is not cached here.
            /// </summary>
            public IUserContext GetUserContext()
            {
                UserContext ctx = _provider.GetUserContext();
                return new LancerUserContextImpl(ctx);
            }

            /// <summary>
            /// Forwards GetValue and GetValues to the wrapped UserContext and returns their results
            /// unchanged.
            /// </summary>
            private class LancerUserContextImpl : IUserContext
            {
                private UserContext _ctx;

                public LancerUserContextImpl(UserContext context)
                {
                    _ctx = context;
                }

                public string GetValue(string key)
                {
                    return _ctx.GetValue(key);
                }

                public string[] GetValues(string key)
                {
                    return _ctx.GetValues(key);
                }
            }
        }
    }
}
