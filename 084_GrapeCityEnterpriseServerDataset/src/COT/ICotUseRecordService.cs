/*
 * Contract for recording that a cot key was used, so its last-used time can be stored.
 */
using Grapecity.Enterprise.Server.Dataset.GlobalLockService;
using GrapeCity.Enterprise.CotManager.Abstractions;

namespace Grapecity.Enterprise.Server.Dataset.COT
{
    internal interface ICotUseRecordService
    {
        void AddOrUpdateLastUsedTime(string cotKey);
    }
}
