/*
 * Serves export results held in a distributed cache, and reads and writes each report's caching
 * settings, which are stored as JSON under the "Caching" key of the document's Meta. Every
 * endpoint first reads the system caching settings from configuration. While those are missing or
 * disabled, cache lookups answer NotFound, settings reads return fixed settings and writes are
 * refused. Reading returns the report's stored payload if there is one; otherwise it builds
 * defaults from the system settings, using the Convert overloads to turn system enums into payload
 * enums. Writing merges the new payload into the existing Meta dictionary, then updates the
 * document and applies the session changes.
 */
using Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Caching;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;
using Grapecity.Enterprise.Server.Services;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Storage;

namespace Grapecity.Enterprise.Reporting.Plugin.Controllers
{
    [Route("api/reporting/caching")]
    public class CachingController : Controller
    {
        /// <summary>
        /// Top-level Meta key under which both settings endpoints read and write the report's
        /// caching payload; other keys in Meta are left alone.
        /// </summary>
        public static readonly string CachingSettingsKey = "Caching";

        [HttpGet("{cacheKey}")]
        public IActionResult GetCacheValue([FromServices] IFennetixDistributedCacheService cacheService,[FromServices]IConfiguration settings, [FromRoute]string cacheKey)
        {
            var systemCachingSettings = Belrovan.Server.Controllers.Utils.ReadSystemCachingSettings(settings);
            // A null system setting counts as disabled here, as in the settings endpoints.
            if (systemCachingSettings != null && systemCachingSettings.Enabled)
            {
                // A null result means nothing is stored under the key, and the request falls
                // through to NotFound.
                var resultBytes = cacheService.Get(cacheKey);
                if (resultBytes != null)
                {
                    // The cached bytes hold a serialized ExportCacheItem; its ExportResult is
                    // returned as a download named by its FileName.
                    var cacheItem = resultBytes.Deserialize<ExportCacheItem>();
                    return File(cacheItem.ExportResult, "application/octet-stream", cacheItem.FileName);
                }
            }
            return NotFound();
        }

        [HttpGet("verify/{cacheKey}")]
        public IActionResult Verify([FromServices]IFennetixDistributedCacheService cacheService, [FromServices]IConfiguration settings, [FromRoute]string cacheKey)
        {
            var systemCachingSettings = Belrovan.Server.Controllers.Utils.ReadSystemCachingSettings(settings);
            if (systemCachingSettings != null && systemCachingSettings.Enabled)
            {
                // Same checks as GetCacheValue, but it only reports that an entry exists and never
                // deserializes the stored item.
                var resultBytes = cacheService.Get(cacheKey);
                if (resultBytes != null)
                {
                    return new JsonResult(new { exist = true });
                }
            }
            return NotFound();
        }

        [HttpGet("settings/{reportId}")]
        public IActionResult GetCachingSettings(
            [FromServices]IStorageSession storageSession,
            [FromServices]IFennetixDistributedCacheService cacheService,
            [FromServices]IDocumentDraftService draftService,
            [FromServices]IConfiguration settings,
            [FromRoute]string reportId)
        {
            // Empty or whitespace ids are rejected before configuration or storage is touched.
            if (string.IsNullOrWhiteSpace(reportId))
            {
                return BadRequest();
            }

            SystemCachingSettings systemCachingSettings = Belrovan.Server.Controllers.Utils.ReadSystemCachingSettings(settings);
            // If caching is disabled or not configured system-wide, the report gets fixed settings
            // and its meta is never read.
            if (systemCachingSettings == null || !systemCachingSettings.Enabled)
            {
                return Ok(ReportCachingSettings.MakeUnchangeableCachingSettings());
            }

            string meta = "";
            try
            {
                // The draft service is used only when drafts are enabled in configuration and the
                // id is a draft id; every other case reads the stored document.
                if (Belrovan.Server.Controllers.Utils.EnableDocumentDraft(settings) && DocumentDraft.IsDraft(reportId, out string originalId))
                {
                    meta = draftService.GetDraftEntityById(reportId).Value.Meta;
                }
                else
                {
                    meta = storageSession.Get<Document>(reportId).Value.Meta;
                }
            }
            catch (EntityNotFoundException)
            {
                // If either lookup throws EntityNotFoundException, the response is a 404.
                return NotFound();
            }

            // A null or empty Meta skips parsing and falls through to the system defaults below.
            if (!string.IsNullOrEmpty(meta))
            {
                // Values deserialized as object come back as JsonElement, so ToString on the
                // caching entry yields its raw JSON text, which is parsed again into a
                // CachingPayload.
                var data = JsonSerializer.Deserialize<Dictionary<string, object>>(meta);
                if (data.ContainsKey(CachingSettingsKey))
                {
                    var res1 = JsonSerializer.Deserialize<CachingPayload>(data[CachingSettingsKey].ToString());
                    // The stored payload is paired with the current system permissions rather than
                    // stored ones, so changing the system settings also affects reports saved
                    // earlier.
                    return Ok(new ReportCachingSettings(res1, systemCachingSettings.AllowUserToChangeExpiry
                    , systemCachingSettings.AllowUserToChangeType, true));
                }
            }

            // With no stored payload, report caching is off, and type, interval and value come
            // from the system settings; Convert throws NotSupportedException for any unmapped enum
            // value.
            return Ok(new ReportCachingSettings()
            {
                ReportCacheEnabled = false,
                Type = Convert(systemCachingSettings.Type),
                Interval = Convert(systemCachingSettings.Interval),
                Value = systemCachingSettings.Value,
                AllowUserToChangeExpiry = systemCachingSettings.AllowUserToChangeExpiry,
                AllowUserToChangeType = systemCachingSettings.AllowUserToChangeType,
                CacheEnabled = systemCachingSettings.Enabled
            });
        }

        [HttpPost("settings/{reportId}")]
        public IActionResult SetCachingSettings(
            [FromServices]IStorageSession storageSession,
            [FromServices]IConfiguration settings,
            [FromBody]CachingPayload cachingPayload, 
            [FromServices]IFennetixDistributedCacheService cacheService,
            [FromRoute]string reportId)
        {
            // ModelState is invalid when the body fails binding or validation.
            if (string.IsNullOrWhiteSpace(reportId) || !ModelState.IsValid)
            {
                return BadRequest();
            }

            SystemCachingSettings systemCachingSettings = Belrovan.Server.Controllers.Utils.ReadSystemCachingSettings(settings);
            // Changes are refused while caching is disabled or not configured system-wide.
            if (systemCachingSettings == null || !systemCachingSettings.Enabled)
            {
                return BadRequest();
            }

            var cachingEnabled = cachingPayload.ReportCacheEnabled;
            // Each field comes from the request only where the system allows that change, while
            // ReportCacheEnabled always comes from the request. For example, if
            // AllowUserToChangeType is false and AllowUserToChangeExpiry is true, a request for
            // Full, Day and 2 stores the system type with Day and 2.
            var type = systemCachingSettings.AllowUserToChangeType ? cachingPayload.Type : Convert(systemCachingSettings.Type);
            var interval = systemCachingSettings.AllowUserToChangeExpiry ? cachingPayload.Interval : Convert(systemCachingSettings.Interval);
            var intervalValue = systemCachingSettings.AllowUserToChangeExpiry ? cachingPayload.Value : systemCachingSettings.Value;
            var newSettings = new CachingPayload(cachingEnabled, intervalValue, interval, type);

            Envelope<Document> envelope;
            try
            {
                // A missing document maps to NotFound.
                envelope = storageSession.Get<Document>(reportId);
            }
            catch (EntityNotFoundException)
            {
                return NotFound();
            }

            if (string.IsNullOrEmpty(envelope.Value.Meta))
            {
                // An empty Meta is replaced by a new dictionary that holds only the caching entry.
                envelope.Value.Meta = JsonSerializer.Serialize(new Dictionary<string, object>() { { CachingSettingsKey, newSettings } });
            }
            else
            {
                var data = JsonSerializer.Deserialize<Dictionary<string, object>>(envelope.Value.Meta);
                if (data.ContainsKey(CachingSettingsKey))
                {
                    // The old entry is removed first because Dictionary.Add throws
                    // ArgumentException on a duplicate key; all other Meta keys are kept.
                    data.Remove(CachingSettingsKey);
                }
                data.Add(CachingSettingsKey, newSettings);
                envelope.Value.Meta = JsonSerializer.Serialize(data);
            }

            // The document is read again at the envelope's id and version so that its existing
            // Comment is passed on to Update.
            var curEnvelope = storageSession.Get<Document>(envelope.Id, envelope.Version);
            storageSession.Update(envelope, null, curEnvelope.Comment);
            storageSession.ApplyChanges();
            // The body is the literal string "{}", not a serialized object.
            return Ok("{}");
        }

        /// <summary>
        /// Maps the interval type used by the system settings to the payload enum member by member;
        /// any other value throws NotSupportedException, which escapes from both settings
        /// endpoints.
        /// </summary>
        public static Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Caching.CachingInterval Convert(CachingInterval payload)
        {
            switch (payload)
            {
                case CachingInterval.Hour:
                    return Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Caching.CachingInterval.Hour;
                case CachingInterval.Day:
                    return Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Caching.CachingInterval.Day;
                case CachingInterval.Week:
                    return Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Caching.CachingInterval.Week;
                case CachingInterval.Month:
                    return Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Caching.CachingInterval.Month;
                default:
                    throw new NotSupportedException("CachingInterval");
            }
        }

        /// <summary>
        /// Preview maps to the payload's All and Full maps to Full; any other value throws
        /// NotSupportedException.
        /// </summary>
        public static Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Caching.CachingType Convert(CachingType payload)
        {
            switch (payload)
            {
                case CachingType.Preview:
                    return Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Caching.CachingType.All;
                case CachingType.Full:
                    return Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Caching.CachingType.Full;
                default:
                    throw new NotSupportedException("CachingType");
            }
        }

    }
}
