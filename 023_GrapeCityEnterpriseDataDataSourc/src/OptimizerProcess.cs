/*
 * An OptimizerProcess is an ordered list of builders, each turning the original select into an
 * OptimizerOperation. Each operation carries two transforms: one for the statement run in memory
 * and one for the statement sent to the database. Both transforms are identity unless set.
 * ProcessSimpleSelect applies the operations in list order to two separate clones.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlOptimize;

internal class OptimizerProcess
{
    List<Func<SelectStatement, OptimizerOperation>> _operationFuncs = new List<Func<SelectStatement, OptimizerOperation>>();

    public IReadOnlyList<Func<SelectStatement, OptimizerOperation>> OperationBuilders => _operationFuncs.AsReadOnly();

    internal OptimizerProcess AddOperation(Func<SelectStatement, OptimizerOperation> operationBuilder)
    {
        _operationFuncs.Add(operationBuilder);
        return this;
    }

    /// <summary>
    /// Fault holds one builder that throws when invoked, so the error surfaces when the process
    /// runs, not when it is picked.
    /// </summary>
    public static OptimizerProcess Fault = new OptimizerProcess()
        .AddOperation(select => throw new Exception($"Invalid operation.")
    );
}

internal class OptimizerOperation
{
    public Func<SelectStatement, SelectStatement> MemSelectChanges { get; protected set; } = s => s;

    /// <summary>
    /// Composes transforms: each new delegate runs the previous one, then passes its output to the
    /// given operation's current transform.
    /// </summary>
    public void AddTailingOperation(OptimizerOperation operation)
    {
        var oldMemSelectChanges = MemSelectChanges;
        var oldDbSelectChanges = DbSelectChanges;
        MemSelectChanges = select =>
        {
            var newSelect = oldMemSelectChanges(select);
            return operation.MemSelectChanges(newSelect);
        };
        DbSelectChanges = select =>
        {
            var newSelect = oldDbSelectChanges(select);
            return operation.DbSelectChanges(newSelect);
        };
    }

    public Func<SelectStatement, SelectStatement> DbSelectChanges { get; protected set; } = s => s;
}
