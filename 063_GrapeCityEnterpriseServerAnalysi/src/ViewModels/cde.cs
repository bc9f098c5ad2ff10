/*
 * Shapes a cache status reply: a success flag, an error code, and one CacheStatusInfo per cached
 * document, which adds a CacheDataStatus to the id, title, modification time and creator.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Server.AnalysisModel.Enum;

namespace GrapeCity.Enterprise.Server.AnalysisModel.ViewModels
{
    internal class CacheStatusResponseViewModel
    {
        public bool Succeeded { get; set; }

        public int ErrorCode { get; set; }

        public List<CacheStatusInfo> CacheStatusInfos { get; set; }
    }

    internal class CacheStatusInfo
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public DateTime Modified { get; set; }

        public string CreatedBy { get; set; }

        public CacheDataStatus CacheDataStatus { get; set; }
    }
}
