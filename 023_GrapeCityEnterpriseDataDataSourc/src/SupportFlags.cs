using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlOptimize;

// supports columns          0 -> support any columns?   | none (occurrence of column -> Fault) | True     | False    | Any
// supports where            1 -> Supports where?        | none (where == null)                  | True     | False    | Any
// supports group by         2 -> supports group by?     | none (group by == null)               | True     | False    | Any
// supports order by         3 -> supports order by?     | none (order by == null or empty)      | True     | False    | Any
// supports limit & offset   4 -> supports limit?        | none (no limit)                       | True     | False    | Any

internal enum Spt
{
    None,
    True,
    False,
    Any
}

internal class OptimizerProcessFlowMatrix
{
    /// <summary>
    /// Each dimension has three slots for None, True and False; Any never indexes the matrix
    /// directly.
    /// </summary>
    static Lazy<OptimizerProcess?[,,,,]> _lazyMatrix = new Lazy<OptimizerProcess?[,,,,]>(() => new OptimizerProcess?[3, 3, 3, 3, 3]);
    static OptimizerProcess?[,,,,] _matrix = _lazyMatrix.Value;

    // Any means that we don't care, so this indexer setter covers all combinations
    public OptimizerProcess this[Spt supportColumns, Spt supportWhere, Spt supportGroupBy, Spt supportOrderBy, Spt supportLimit]
    {
        get
        {
            if (supportColumns == Spt.Any || supportWhere == Spt.Any || supportGroupBy == Spt.Any || supportOrderBy == Spt.Any || supportLimit == Spt.Any)
            {
                throw new Exception("Invalid indexer.");
            }
            return _matrix[(int)supportColumns, (int)supportWhere, (int)supportGroupBy, (int)supportOrderBy, (int)supportLimit]!;
        }

        // Any fans out to all three values; a null value is stored as Fault so lookups never
        // return null.
        private set
        {
            foreach (var i in GetEntries(supportColumns))
            {
                foreach (var j in GetEntries(supportWhere))
                {
                    foreach (var k in GetEntries(supportGroupBy))
                    {
                        foreach (var t in GetEntries(supportOrderBy))
                        {
                            foreach (var x in GetEntries(supportLimit))
                            {
                                _matrix[(int)i, (int)j, (int)k, (int)t, (int)x] = value ?? OptimizerProcess.Fault;
                            }
                        }
                    }
                }
            }
        }
    }

    IEnumerable<Spt> GetEntries(Spt spt)
    {
        if (spt == Spt.Any)
        {
            yield return Spt.None;
            yield return Spt.True;
            yield return Spt.False;
        }
        else
        {
            yield return spt;
        }
    }

    static OptimizerProcess CreateProcess(Spt[] supportFlags)
    {
        if (supportFlags.Length != 5)
        {
            throw new Exception("Internal logical error.");
        }

        var flags = new Spt[5];
        supportFlags.CopyTo(flags, 0);
        var process = new OptimizerProcess();

        if (flags[0] == Spt.None) // columns
        {
            return OptimizerProcess.Fault;
        }

        // When everything present is supported, the provider runs the whole query and memory
        // execution is skipped.
        if (flags.All(f => f == Spt.None || f == Spt.True))
        {
            process.AddOperation(s => new OptimizerOperation_Delete_Memory(s));
            return process;
        }

        // closure clean up
        for (int i = 1; i < 5; i++)
        {
            if (flags[i] == Spt.True) // i == ture (where/group/order/limit)
            {
                bool has = false;
                for (int j = 1; j < i; j++) // j: before i
                {
                    if (flags[j] == Spt.False)
                    {
                        has = true;
                        break;
                    }
                }
                if (has)
                {
                    flags[i] = Spt.False;
                }
            }
        }

        // Grouping on the provider would change which rows and columns reach memory, so it also
        // moves to memory along with any later order or limit.
        if (flags[2] == Spt.True && flags[0] == Spt.False) // cols false, then group by goes to False
        {
            flags[2] = Spt.False; // group by
            if (flags[3] == Spt.True)
            {
                flags[3] = Spt.False; // order
            }
            if (flags[4] == Spt.True)
            {
                flags[4] = Spt.False; // limit
            }
        }

        // Unsupported grouping means rows arrive ungrouped, so aggregate columns must be computed
        // in memory.
        if (flags[2] == Spt.False && flags[0] == Spt.True)
        {
            flags[0] = Spt.False; // group by is not supported, so cols go to False
        }

        // By this point the column flag is True or False, since None returned Fault above.
        if (flags[0] == Spt.True)
        {
            // cols -> remove outsied expr and remove all columns
            process.AddOperation(s => new OptimizerOperation_Package_ColumnExpressions_To_DbSelect(s));
        }
        else if (flags[0] == Spt.False)
        {
            // only remove all columns, and add left expr columns
            process.AddOperation(s => new OptimizerOperation_Extract_Columns_To_DbSelect(s));
        }
        else
        {
            throw new Exception("Internal logical error.");
        }


        if (flags[1] == Spt.True)
        {
            // clear where in down stream
            process.AddOperation(s => new OptimizerOperation_Clear_Memory_Where(s));
        }
        else if (flags[1] == Spt.False)
        {
            // clear where in upstream (because where contains columns not returned)
            process.AddOperation(s => new OptimizerOperation_Clear_Db_Where(s));
        }
        // none: skip

        if (flags[2] == Spt.True)
        {
            // clear group in down stream
            process.AddOperation(s => new OptimizerOperation_Clear_Memory_GroupBy(s));
        }
        else if (flags[2] == Spt.False)
        {
            // clear group in upstream
            process.AddOperation(s => new OptimizerOperation_Clear_Db_GroupBy(s));
        }
        // none: skip

        if (flags[3] == Spt.True)
        {
            // clear order in down stream
            process.AddOperation(s => new OptimizerOperation_Clear_Memory_OrderBy(s));
        }
        else if (flags[3] == Spt.False)
        {
            // clear order in upstream
            process.AddOperation(s => new OptimizerOperation_Clear_Db_OrderBy(s));
        }
        // none: skip

        if (flags[4] == Spt.True)
        {
            // clear limit in down stream
            process.AddOperation(s => new OptimizerOperation_Clear_Memory_Limit(s));
        }
        else if (flags[4] == Spt.False)
        {
            // clear limit in upstream
            process.AddOperation(s => new OptimizerOperation_Clear_Db_Limit(s));
        }
        // none: skip

        return process;
    }

    /// <summary>
    /// Fills all 243 combinations once; with no columns the flags give Fault, which
    /// ProcessSimpleSelect surfaces as an exception when it runs that process.
    /// </summary>
    static OptimizerProcessFlowMatrix()
    {
        var matrix = new OptimizerProcessFlowMatrix();
        var flags = new[] { Spt.None, Spt.True, Spt.False };
        foreach (var cols in flags)
        {
            foreach (var where in flags)
            {
                foreach (var group in flags)
                {
                    foreach (var order in flags)
                    {
                        foreach (var limit in flags)
                        {
                            matrix[cols, where, group, order, limit] = CreateProcess(new[] { cols, where, group, order, limit });
                        }
                    }
                }
            }
        }
    }
}
