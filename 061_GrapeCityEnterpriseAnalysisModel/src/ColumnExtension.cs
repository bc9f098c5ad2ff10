/*
 * Extension methods on Column that set its table name, append actions or attributes to its extra
 * information, and run the name-sanitizing pipeline from ExtensionHelper.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    internal static class ColumnExtension
    {
        public static void SetTableName(this Column column, string tableName)
        {
            column.TableName = tableName;
        }

        public static void AddAction(this Column column, string actionContent, string? actionSupplement = default, bool doFlag = true)
        {
            // A column without ExtraInformation gets a fresh one, which is assigned back so the
            // added action is kept.
            var extraInfo = column.ExtraInformation ?? new ExtraInformation();
            extraInfo.AddAction(actionContent, actionSupplement, doFlag);
            column.ExtraInformation = extraInfo;
        }

        public static void AddAttribute(this Column column, string categoryType, string subCategoryType,
            string tableName, string columnName, string? cSharpTypeName, object? value)
        {
            // Uses the same create-if-missing and write-back pattern as AddAction, applied to
            // attributes.
            var extraInfo = column.ExtraInformation ?? new ExtraInformation();
            extraInfo.AddAttribute(categoryType, subCategoryType, tableName, columnName, cSharpTypeName, value);
            column.ExtraInformation = extraInfo;
        }

        public static void ProcessColumn(this Column column)
        {
            // Runs a one-item action list, so the column's table name and column id get reserved
            // characters replaced by underscores in place.
            ExtensionHelper.ProcessColumn(
                new List<Action<Column>>()
                {
                    ExtensionHelper.TrimReversedKeywordsAction
                },
                column
                );
        }
    }
}
