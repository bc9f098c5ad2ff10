/*
 * Turns a data packet into a local data packet: Id and EntityId are copied, and the string Data is
 * passed through the caller's decompress function to get rows of string values.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter
{
    /// <summary>
    /// IDataPacket扩展。
    /// </summary>
    public static class IDataPacketExtension
    {
        /// <summary>
        /// 转换为LocalDataPacket。
        /// </summary>
        /// <param name="dataPacket"></param>
        /// <param name="decompress"></param>
        /// <returns></returns>
        public static ILocalDataPacket ConvertToLocalDataPacket(this IDataPacket dataPacket,
            Func<string, IEnumerable<IEnumerable<string>>> decompress)
        {
            // Decompress runs once, here, and its result is stored as Data unchanged.
            return new LocalDataPacketImpl()
            {
                Id = dataPacket.Id,
                EntityId = dataPacket.EntityId,
                Data = decompress(dataPacket.Data)
            };
        }
    }
}
