/*
 * Describes the dashboard node process as a Service, with defaults for its name, its URL, port
 * 52000 and its working directory. Its command starts the executable from a sibling folder with no
 * arguments. Simplize copies into a fresh instance and nulls each value equal to its default, so
 * only changes are written. MakeEnvironments passes the port to the process, and migration keeps
 * the node unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ConfigMigration.Configuration.V60
{
    public class DashboardNodeService : Service
    {
        public const string DefaultName = "Dashboard Node Worker";
        [DefaultValue("Dashboard Node Worker")]
        public override string Name { get; set; } = DefaultName;

        /// <summary>
        /// DefaultPort and the port inside DefaultUrls are separate strings that both hold 52000.
        /// </summary>
        public const string DefaultPort = "52000";
        [DefaultValue(DefaultUrls)]
        public override string Urls { get; set; } = DefaultUrls;

        public override string UrlPort { get; set; } = DefaultPort;

        internal const string DefaultUrls = "http://localhost:52000";

        public const string DefaultWorkingDirectory = "DashboardNodeService";
        [DefaultValue(DefaultWorkingDirectory)]
        public override string WorkingDirectory { get; set; } = DefaultWorkingDirectory;

        public const string DefaultAssembly = "";
        [DefaultValue(DefaultAssembly)]
        public override string Assembly { get; set; } = DefaultAssembly;

        private const string DefaultCommand = @"../DashboardNodeService/dashboard-node";
        private const string DefaultArguments = "";

        /// <summary>
        /// Command and Arguments are inherited from Service, so their defaults are set here.
        /// Simplize compares against the same constants to drop them.
        /// </summary>
        public DashboardNodeService()
        {
            this.Command = DefaultCommand;
            this.Arguments = DefaultArguments;
        }


        public override List<string> DependsOn { get; set; }

        protected override void MakeEnvironments(IConfigNode root)
        {
            base.MakeEnvironments(root);
            // The base environment is built first, and then the port key is set to UrlPort,
            // replacing any value the base stored under that key.
            _environmentVariables["port"] = this.UrlPort;
        }

        protected override bool DependsOnNeedSerialize()
        {
            // DependsOn is never written, whatever it holds.
            return false;
        }

        public override IConfigNode Simplize(IConfigNode root)
        {
            var result = new DashboardNodeService();

            base.FillObject(root, result);

            result.Name = string.Equals(this.Name, DefaultName) ? null : this.Name;
            result.WorkingDirectory = string.Equals(this.WorkingDirectory, DefaultWorkingDirectory) ? null : this.WorkingDirectory;
            result.Assembly = string.Equals(this.Assembly, DefaultAssembly) ? null : this.Assembly;

            result.Disabled = this.Disabled == false ? null : this.Disabled;
            // DependsOnNeedSerialize returns false in this class, so DependsOn is always null in
            // the result and the ToList branch is not taken.
            result.DependsOn = this.DependsOnNeedSerialize() ? this.DependsOn.ToList() : null;

            result.UrlPort = string.Equals(this.UrlPort, DefaultPort) ? null : this.UrlPort;

            result.Command = string.Equals(this.Command, DefaultCommand) ? null : this.Command;
            result.Arguments = string.Equals(this.Arguments, DefaultArguments) ? null : this.Arguments;

            return result;
        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {

            return this;
        }
    }
}
