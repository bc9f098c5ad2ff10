/*
 * One CSS file belonging to a theme, named by CssName and holding its raw bytes.
 */
using GrapeCity.Enterprise.Storage.Facade.Annotations;
using System;

namespace Grapecity.Enterprise.Server.Storage
{
    public class ThemeFile : ICloneable
    {
        public string ThemeId { get; set; }
        public string CssName { get; set; }
        public byte[] Data { get; set; }

        /// <summary>
        /// The clone shares the Data array with the original, not a copy of it.
        /// </summary>
        public object Clone()
        {
            return new ThemeFile
            {
                ThemeId = this.ThemeId,
                CssName = this.CssName,
                Data = this.Data
            };
        }
    }
}
