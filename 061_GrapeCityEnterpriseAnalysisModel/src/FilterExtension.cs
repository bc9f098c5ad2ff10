/*
 * Extension methods that walk a FilterTree recursively, visiting every leaf Filter and descending
 * into nested trees. ActionLoop runs a list of callbacks on each leaf. SetTableNameLoop writes one
 * table name onto every column of every leaf. Both stop at once on a null or empty tree through
 * ValidateTree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    internal static class FilterExtension
    {
        /// <summary>
        /// Callbacks run in list order on each Filter before the loop moves to the next item, so a
        /// later action sees changes made by earlier ones.
        /// </summary>
        public static void ActionLoop(this FilterTree tree, List<Action<Filter>> actionList)
        {
            if (ValidateTree(tree))
                return;

            IFilter[] treeItems = tree.Items;
            if (treeItems != null && treeItems.Any())
            {
                IFilter[] newTreeItems = new IFilter[treeItems.Length];
                for (int i = 0; i < treeItems.Length; i++)
                {
                    var item = treeItems[i];
                    if (item is Filter filter)
                    {
                        for (int j = 0; j < actionList.Count; j++)
                        {
                            actionList[j].Invoke(filter);
                        }
                        newTreeItems[i] = filter;
                    }
                    else
                    {
                        // An item that is not a Filter is cast to FilterTree; a null cast result
                        // ends that branch at ValidateTree.
                        ActionLoop(item as FilterTree, actionList);
                        newTreeItems[i] = item;
                    }
                }
                // The rebuilt array holds the same items in the same positions and then replaces
                // tree.Items.
                tree.Items = newTreeItems;
            }
        }

        public static void SetTableNameLoop(this FilterTree tree, string tableName)
        {
            if (ValidateTree(tree))
                return;

            IFilter[] treeItems = tree.GetItems();
            for (int i = 0; i < treeItems?.Length; i++)
            {
                var item = treeItems[i];
                if (item is Filter filter)
                {
                    SetTableName(filter, tableName);
                }
                else
                {
                    SetTableNameLoop(item as FilterTree, tableName);
                }
            }
        }

        public static void SetTableName(this Filter filter, string tableName)
        {
            for (int i = 0; i < filter.Columns.Length; i++)
            {
                var column = filter.Columns[i];
                column.SetTableName(tableName);
            }
            
        }

        /// <summary>
        /// Returns true, meaning skip, when the tree is null or when GetItems yields null or no
        /// items.
        /// </summary>
        private static bool ValidateTree(FilterTree tree)
        {
            if (tree == null || !(tree.GetItems()?.Any() ?? false))
                return true;

            return false;
        }
    }
}
