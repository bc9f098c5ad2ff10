/*
 * Converts a custom attribute into its extended form: extra information is reused or created,
 * table and column names get reserved characters replaced, Type is copied unchanged, and the
 * definition is parsed into an expression using the full attribute list.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    internal static class CustomAttributeExtension
    {
        public static CustomAttributeExt CreateCustomAttributeExt(this CustomAttribute customAttribute,List<CustomAttribute > list)
        {
            return new CustomAttributeExt
            {
                ExtraInformation = customAttribute.ExtraInformation ?? new ExtraInformation(),
                TableName = ExtensionHelper.TrimReservedKeywordsForWaxEngine(customAttribute.TableName),
                ColumnId = ExtensionHelper.TrimReservedKeywordsForWaxEngine(customAttribute.ColumnId),

                Type = customAttribute.Type,
                Expression = DaxParser.ParseExpression(customAttribute.Definition,true, list),
            };
        }
    }
}
