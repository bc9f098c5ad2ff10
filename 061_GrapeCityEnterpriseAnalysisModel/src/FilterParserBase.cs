/*
 * Abstract base for filter parsers that stores the inputs every parser shares: custom attributes,
 * an optional date offset expression, extension info, logging and the model context. The
 * constructor builds an extra-info handler from those inputs. Subclasses implement ParseFilter to
 * turn their filter into a DaxExpressionItem.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    internal abstract class FilterParserBase : IFilterParser
    {
        protected List<CustomAttributeExt> CustomAttributes { get; set; }

        protected DaxExpressionItem DateoffsetItem { get; set; }
        protected DaxExpressionItem LeftCondition { get; set; }

        protected IExtraInfoHandler ExtraInfoHandler { get; set; }

        protected IReadOnlyDictionary<string, object> ExtensionInfo { get; set; }

        protected string ProviderName { get; set; }
        protected ILoggerFactory LoggerFactory
        {
            get; set;
        }

        protected IModelContext ModelContext { get; set; }

        /// <summary>
        /// The handler is created without a global filter; null is passed for both of the factory's
        /// last two arguments.
        /// </summary>
        protected FilterParserBase(List<CustomAttributeExt> customAttributes,
            DaxExpressionItem dateoffsetItem, IReadOnlyDictionary<string, object> extensionInfo
            , ILoggerFactory loggerFactory, IModelContext modelContext)
        {
            CustomAttributes = customAttributes;
            DateoffsetItem = dateoffsetItem;
            ExtensionInfo = extensionInfo;
            LoggerFactory = loggerFactory;
            ExtraInfoHandler = ExtraHandlerFactory.CreateExtraHandler(extensionInfo, customAttributes, loggerFactory, modelContext, null, null);
            ModelContext = modelContext;
        }

        /// <summary>
        /// Chains to the main constructor, so the handler is built first, and then records a
        /// prebuilt left expression for parsers that start from one instead of from a column.
        /// </summary>
        protected FilterParserBase(List<CustomAttributeExt> customAttributes,
            DaxExpressionItem dateoffsetItem, DaxExpressionItem leftCondition, IReadOnlyDictionary<string, object> extensionInfo
            , ILoggerFactory loggerFactory, IModelContext modelContext)
            : this(customAttributes, dateoffsetItem, extensionInfo, loggerFactory, modelContext)
        {
            LeftCondition = leftCondition;
        }

        public abstract DaxExpressionItem ParseFilter();

        /// <summary>
        /// The base ignores parent and asks the extra-info handler to turn the column into the
        /// left-hand DAX expression.
        /// </summary>
        public virtual DaxExpressionItem CreatLefDaxExpressionItem(Column column, DaxExpressionItem parent = null)
        {
           return ExtraInfoHandler.ColumnHandleExtraInfoDaxExpression(column);
        }
    }
}
