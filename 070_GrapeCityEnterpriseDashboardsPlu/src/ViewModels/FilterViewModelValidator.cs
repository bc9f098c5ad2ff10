/*
 * Validates a slicer filter definition in two layers. The structural rules require an Id, at least
 * one column, and no null columns, and they pass each column and range to the nested validators.
 * When validataRange is true, a custom rule then checks every range against the requirements of
 * the filter's slicer type. For CheckPoint, this includes comparing the nesting depth of the items
 * with the number of columns.
 */
using FluentValidation;
using GrapeCity.Enterprise.Dashboards.Core.Models;
using System.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.ViewModels
{
    public class FilterViewModelValidator : AbstractValidator<FilterViewModel>
    {
        /// <param name="validataRange">editable range for slicer</param>
        public FilterViewModelValidator(bool validataRange = true)
        {
            RuleFor(f => f.Id).NotNull().MinimumLength(1);

            RuleFor(f => f.Columns).NotNull();
            // At least one column is required, because CheckPoint depth checks compare against
            // this count.
            RuleFor(f => f.Columns.Count).GreaterThan(0);
            RuleForEach(f => f.Columns).NotNull();
            RuleForEach(f => f.Columns).SetValidator(new ColumnIdentifierValidator());

            // RangeValidator only checks the structure of the items; the type-specific checks on
            // each range are in the custom rule below.
            RuleForEach(f => f.Ranges).SetValidator(new RangeValidator());

            if (validataRange)
            {
                // All failures are added to the same context, so one call can report problems from
                // several ranges.
                RuleFor(f => f).Custom((f, c) =>
                {
                    foreach (var range in f.Ranges)
                    {
                        switch (f.Type)
                        {
                            case SlicerTypes.CheckPoint:
                                {
                                    if (range.Items == null || range.Items.Length == 0)
                                    {
                                        c.AddFailure("Range.Items", $"Items should not be null or empty.");
                                        // This break leaves only the switch, not the foreach, so
                                        // later ranges are still checked.
                                        break;
                                    }
                                    // Each nesting level of items corresponds to one column. With
                                    // 2 columns, an item A whose child B has a child C has depth 3
                                    // and fails.
                                    if (f.Columns.Count < calculateItemsDepth(range.Items))
                                    {
                                        c.AddFailure("Range.Items", $"Items depth exceeds columns count.");
                                        break;
                                    }
                                    break;
                                }
                            // Both bounds are checked separately, so a range missing both Min and
                            // Max gets two failures.
                            case SlicerTypes.Between:
                                {
                                    if (range.Min == null)
                                    {
                                        c.AddFailure("Range.Min", $"Min should not be null.");
                                    }
                                    if (range.Max == null)
                                    {
                                        c.AddFailure("Range.Max", $"Max should not be null.");
                                    }
                                    break;
                                }
                            case SlicerTypes.GreaterThan:
                                {
                                    if (range.Min == null)
                                    {
                                        c.AddFailure("Range.Min", $"Min should not be null.");
                                    }
                                    break;
                                }
                            case SlicerTypes.LessThan:
                                {
                                    if (range.Max == null)
                                    {
                                        c.AddFailure("Range.Max", $"Max should not be null.");
                                    }
                                    break;
                                }
                            default:
                                {
                                    // Of the remaining slicer types, only Contains, Like and
                                    // Unlike need a non-empty Pattern; any other type passes with
                                    // no range check.
                                    if (f.Type == SlicerTypes.Contains || f.Type == SlicerTypes.Like || f.Type == SlicerTypes.Unlike)
                                    {
                                        if (string.IsNullOrEmpty(range.Pattern))
                                        {
                                            c.AddFailure("Range.Pattern", $"Pattern should not be null or empty.");
                                        }
                                    }
                                    break;
                                }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Counts the levels of nested items. An empty or null array gives 0, a single childless
        /// item gives 1, and a null item adds no level of its own. The lambda is first declared as
        /// null so that its body can call itself through calc.
        /// </summary>
        private int calculateItemsDepth(FilterItem[] filterItems)
        {
            System.Func<FilterItem[], int, int> calc = null;
            calc = (items, depth) =>
            {
                if (items == null || items.Length == 0)
                    return depth;
                // Example: calc([A], 0) calls calc(A.Children, 1). If A has child B with no
                // children, this reaches calc(null, 2) and returns 2.
                return items.Select(i => i == null ? depth : calc(i.Children, depth + 1)).Max();
            };
            return calc(filterItems, 0);
        }
    }
}
