/*
 * Converts row-based data into binary files numbered from a start row id, returning the rows
 * fetched, the file paths and a purge callback.
 */
using System;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal.Servicing
{
    internal interface IInputFileGenerator
    {
        //首先用startRowId 实现异常情况的临时文件覆盖。批量分配rowid能以后重复拉取数据时保证
        //一致性不变
        (long fetchRowCount, string[] fileFullNames) GenerateBinaryFiles(RowBasedData data, long startRowId, out Action safePurgeFile);

        void DeleteAllFiles();
    }
}
