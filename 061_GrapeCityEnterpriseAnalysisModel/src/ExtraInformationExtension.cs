/*
 * Appends action and attribute entries to an ExtraInformation by copying the current array into a
 * list, adding one item at the end and assigning a new array back.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    internal static class ExtraInformationExtension
    {
        public static void AddAction(this ExtraInformation extraInfo,string actionContent,string actionSupplement,bool doFlag = true)
        {
            // A null array counts as empty; existing entries keep their order, and repeated calls
            // add duplicates rather than replacing them.
            var extraActions = new List< ExtraActionInfo>(extraInfo.ExtraActionInfo ?? new ExtraActionInfo[0]);
            extraActions.Add(new ExtraActionInfo()
            {
                ActionContent = actionContent,
                ActionSupplementCotent = actionSupplement,
                Do = doFlag
            });
            extraInfo.ExtraActionInfo = extraActions.ToArray();
        }

        public static void AddAttribute(this ExtraInformation extraInfo, string categoryType, string subCategoryType,
            string tableName,string columnName,string? cSharpTypeName, object? value)
        {
            // Same copy-append-replace pattern as AddAction; nothing checks for an existing
            // attribute with the same names.
            var extraAttributeInfos = new List<ExtraAttributeInfo>(extraInfo.ExtraAttributeInfo ?? new ExtraAttributeInfo[0]);
            extraAttributeInfos.Add(new ExtraAttributeInfo()
            {
                CategoryType = categoryType,
                SubCategoryType = subCategoryType,
                CSharpTypeName = cSharpTypeName,
                TableName = tableName,
                ColumnName = columnName,
                Value = value
            });
            extraInfo.ExtraAttributeInfo = extraAttributeInfos.ToArray();
        }
    }
}
