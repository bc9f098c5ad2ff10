/*
 * Narrows a table context with a filter predicate built from either a flat filter list or a filter
 * tree. Both overloads handle index mode specially, convert what remains into an expression with
 * FilterToExpConverter, and apply it through TableContext.Where. When nothing is left to filter,
 * the context is returned unchanged.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Data.DatasetManager;

#nullable enable

/// <summary>
///     Apply a filter to the TableContext.
/// </summary>
internal class FilterDecorator
{
    private readonly ILogger<FilterDecorator>? _logger;
    /// <summary>
    /// Kept as given, possibly null, and handed to each new FilterToExpConverter.
    /// </summary>
    private readonly ILoggerFactory _loggerFactory;

    public FilterDecorator(ILoggerFactory loggerFactory)
    {
        _logger = loggerFactory?.CreateLogger<FilterDecorator>();
        _loggerFactory = loggerFactory;
    }

    public TableContext ApplyFilters(TableContext tableContext, List<DataSetFilter>? filters,
        GlobalExecuteContext globalContext, bool indexMode)
    {
        List<DataSetFilter>? newFilters;
        if (indexMode)
        {
            // Only filters the converter reports as dashboard compatible are kept, so in index
            // mode a list with none of them leaves the context unfiltered.
            newFilters = filters?
                .Where(f => FilterToExpConverter.IsDashboardCompatibleFilter(f))
                .ToList();
        }
        else
        {
            newFilters = filters;
        }

        if (newFilters == null || !newFilters.Any())
        {
            return tableContext;
        }

        var pred = new FilterToExpConverter(_loggerFactory).ToIExpression(newFilters);

        return tableContext.Where(pred, globalContext);
    }

    public TableContext ApplyFilters(TableContext tableContext, DataSetFilterTree? tree, GlobalExecuteContext globalContext, bool indexMode,
        List<DataSetQueryParameter>? queryParameters = null)
    {
        DataSetFilterTree? newFilterTree;
        if (indexMode)
        {
            // Cloning first means FakeContextAsTrue changes only the copy and never the caller's
            // tree.
            newFilterTree = tree?.DeepClone();
            newFilterTree?.FakeContextAsTrue(queryParameters);
        }
        else
        {
            newFilterTree = tree;
        }

        // A null tree and an empty tree both skip the Where call.
        if (newFilterTree == null || newFilterTree.IsEmpty())
        {
            return tableContext;
        }

        var pred = new FilterToExpConverter(_loggerFactory).ToIExpression(newFilterTree);
        
        return tableContext.Where(pred, globalContext);
    }
}
