/*
 * Holds the parsed models of one plugin. Two instances are equal when their names match
 * case-sensitively and their model arrays hold the same elements regardless of order.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal class PluginModelStructure : IEquatable<PluginModelStructure>
    {
        public string PluginName { get; set; }
        /// <summary>
        /// Plugin中包含的资料数据模型.
        /// </summary>
        public ModelStructure[] Models { get; set; }

        public bool Equals(PluginModelStructure other)
        {
            return PluginName.Equals(other.PluginName) && Models.DisorderedEquals(other.Models);
        }
    }
}
