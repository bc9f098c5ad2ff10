/*
 * String constants for a system name and named path segments, kept together so every caller uses
 * identical spellings instead of repeating literals.
 */
namespace SharedMessages.Actors.Consts
{
    public class PathConst
    {
        public const string SystemName = "GrapecityCyravex";
        public const string VersionProvider = "VersionProvider";
        public const string GlobalConfigration = "GlobalConfigration";
        public const string ModuleLifeManager = "ModuleLifeManager";
        public const string ModuleLife = "ModuleLife";
        public const string Metric = "Metric";
        public const string AgentManager = "AgentManager";
    }
}
