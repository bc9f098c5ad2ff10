/*
 * Describes the global settings and their scheduler sub-node, and carries them over from a V50
 * SystemConfig. MigrateFromPrevious copies the shared fields through the base class, then copies
 * encryption and path base and resets the scheduler and seed nodes. It then rewrites
 * IdentityServerUrl: first it swaps a port of 51981 for the portal's port, then it appends the
 * path base. Simplize builds a new instance in which defaulted values become null, leaving the
 * base fields to FillObject and the scheduler to its own NeedSerialize and Simplize. Setting
 * EnableEncryptedConnectionString also switches EncryptionContext on or off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ConfigMigration.Configuration.V51
{
    public class GlobalSettings : BasicServiceSettings
    {
        private const bool DefaultEnableEncryptedConnectionString = false;
        private const string DefaultPathBase = null;

        /// <summary>
        /// Starts false without going through the setter, so creating an instance does not call
        /// EncryptionContext.
        /// </summary>
        private bool? _enableEncryptedConnectionString = false;

        [DefaultValue(DefaultEnableEncryptedConnectionString)]
        public bool? EnableEncryptedConnectionString
        {
            get => _enableEncryptedConnectionString;
            // Any value other than true, including null, calls DisableEncryptConnectionString; the
            // switch applies to EncryptionContext, not only to this object.
            set
            {
                _enableEncryptedConnectionString = value;
                if (value == true)
                {
                    EncryptionContext.EnableEncryptConnectionString();
                }
                else
                {
                    EncryptionContext.DisableEncryptConnectionString();
                }
            }
        }

        [DefaultValue(DefaultPathBase)] public string PathBase { get; set; }
        
        public GlobalSchedulerService SchedulerConfig { get; set; }

        #region AnalysisDBSeedNodes
        /// <summary>
        /// Seed nodes are both recommended & mandatory within distributed system
        ///  <para> seed-nodes should refer hostname+port of the first analysisDB service node - MonetDbCluster </para>
        /// </summary>
        public List<string> AnalysisDBSeedNodes { get; set; }

        public bool AnalysisDBSeedNodesNeedSerialize()
        {
            // Null, or a single entry equal to the built-in address ignoring case, counts as
            // default; two entries need writing even if one of them is the default.
            return AnalysisDBSeedNodes != null && (AnalysisDBSeedNodes.Count != 1 || !AnalysisDBSeedNodes[0].Equals("akka.tcp://MonetDbCluster@localhost:51997", StringComparison.OrdinalIgnoreCase));
        }
        #endregion

        public override IConfigNode Simplize(IConfigNode root)
        {
            var result = new GlobalSettings();
            // Base fields are filled first, and the properties set below are layered on top of
            // what FillObject copies.
            base.FillObject(root, result);

            // Only true survives; false and null both become null. The assignment runs the setter,
            // so simplifying an instance holding false or null calls
            // DisableEncryptConnectionString.
            result.EnableEncryptedConnectionString = EnableEncryptedConnectionString == true ? EnableEncryptedConnectionString : null;

            result.PathBase = string.IsNullOrWhiteSpace(PathBase) ? null : PathBase;
            // The scheduler is dropped when it is null or when every field is at its default;
            // otherwise the IConfigNode that Simplize returns is cast back to
            // GlobalSchedulerService.
            result.SchedulerConfig = SchedulerConfig?.NeedSerialize(root) == true ? (GlobalSchedulerService)SchedulerConfig.Simplize(root) : null;
            result.AnalysisDBSeedNodes = AnalysisDBSeedNodesNeedSerialize() ? AnalysisDBSeedNodes : null;

            return result;
        }

        public override bool NeedSerialize(IConfigNode root)
        {
            return true;
        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Expects the whole V50 SystemConfig, not its GlobalSettings node; any other input
            // returns null.
            if (prevNode is V50.SystemConfig globalSettings)
            {
                var global = globalSettings.GlobalSettings;
                // Runs before the URL rewrites below, which read IdentityServerUrl as it stands
                // after this call.
                base.MigrateFromPrevious(global, root);

                // The assignment runs the setter, so the V50 value also switches
                // EncryptionContext.
                EnableEncryptedConnectionString = global.EnableEncryptedConnectionString;
                PathBase = global.PathBase;
                SchedulerConfig = null;
                AnalysisDBSeedNodes = null;

                #region Fix wrong IdentityServerUrl
                var portal = globalSettings.Services?.Portal;
                if (portal != null)
                {
                    // new Uri throws if IdentityServerUrl is null or not an absolute URI.
                    var identityServerUri = new Uri(IdentityServerUrl);
                    if (identityServerUri.Port == 51981)
                    {
                        var portalUri = new Uri(portal.Urls.Replace("*", "localhost"));
                        var newIdentityUrl = new Uri($"{identityServerUri.Scheme}://{identityServerUri.Host}:{portalUri.Port}{identityServerUri.PathAndQuery}");
                        // Uri.ToString adds a slash when the path is empty, so it is trimmed.
                        IdentityServerUrl = newIdentityUrl.ToString().TrimEnd('/');
                    }
                }
                #endregion

                #region PathBase
                if (!string.IsNullOrWhiteSpace(PathBase) && !string.IsNullOrWhiteSpace(IdentityServerUrl))
                {
                    var pathBase = PathBase.Trim('/');
                    var identityServerUrl = IdentityServerUrl.Trim('/');
                    if (!identityServerUrl.EndsWith("/" + pathBase))
                    {
                        IdentityServerUrl = identityServerUrl + "/" + pathBase;
                    }
                }
                #endregion

                return this;
            }
            return null;
        }
    }

    /// <summary>
    /// Scheduler connection and heartbeat settings, each with a default. NeedSerialize and Simplize
    /// treat null in any field the same as that field's default.
    /// </summary>
    public class GlobalSchedulerService : IConfigNode
    {
        [DefaultValue("OutProcess")] public string Mode { get; set; } = "OutProcess";
        [DefaultValue("localhost")] public string HostName { get; set; } = "localhost";
        [DefaultValue(51991)] public int? Port { get; set; } = 51991;

        [DefaultValue(3)] public int? HeartbeatInterval { get; set; } = 3;
        [DefaultValue(10)] public int? AcceptableHeartbeatPause { get; set; } = 10;
        [DefaultValue(12.0f)] public float? Threshold { get; set; } = 12.0f;

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Ignores the previous node and returns a fresh instance with all defaults.
            return new GlobalSchedulerService();
        }

        public bool NeedSerialize(IConfigNode root)
        {
            // Returns false only when every field is null or at its default. Mode and HostName
            // also accept blank text and any letter case, so a Mode of outprocess still counts as
            // default.
            if (string.IsNullOrWhiteSpace(Mode) || Mode.Equals("OutProcess", StringComparison.OrdinalIgnoreCase))
            {
                if (string.IsNullOrWhiteSpace(HostName) || HostName.Equals("localhost", StringComparison.OrdinalIgnoreCase))
                {
                    if (Port == null || Port.Value == 51991)
                    {
                        if (HeartbeatInterval == null || HeartbeatInterval.Value == 3)
                        {
                            if (AcceptableHeartbeatPause == null || AcceptableHeartbeatPause.Value == 10)
                            {
                                if (Threshold == null || Threshold.Value == 12.0f)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }

            return true;
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            // Applies the same per-field rule as NeedSerialize, so the result keeps only the
            // fields that differ.
            return new GlobalSchedulerService
            {
                Mode = string.IsNullOrWhiteSpace(Mode) || Mode.Equals("OutProcess", StringComparison.OrdinalIgnoreCase) ? null : Mode,
                HostName = string.IsNullOrWhiteSpace(HostName) || HostName.Equals("localhost", StringComparison.OrdinalIgnoreCase) ? null : HostName,

                Port = Port == null || Port.Value == 51991 ? null : Port,
                HeartbeatInterval = HeartbeatInterval == null || HeartbeatInterval.Value == 3 ? null : HeartbeatInterval,
                AcceptableHeartbeatPause = AcceptableHeartbeatPause == null || AcceptableHeartbeatPause.Value == 10 ? null : AcceptableHeartbeatPause,
                Threshold = Threshold == null || Threshold.Value == 12.0f ? null : Threshold
            };
        }
    }
}
