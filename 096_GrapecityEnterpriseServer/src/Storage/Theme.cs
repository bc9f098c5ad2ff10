/*
 * Stores a theme whose color variables are kept as UTF-8 JSON bytes in a private mapped field, not
 * in a typed property. SetVariables serializes a ThemeVariables object into that field, and
 * GetVariables reads it back. Callers therefore work only with ThemeVariables objects and never
 * handle the bytes. Name, DisplayName, PluginVersion and a Snapshot byte array are stored
 * alongside.
 */
using GrapeCity.Enterprise.Storage.Facade.Annotations;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text;

namespace Grapecity.Enterprise.Server.Storage
{
    /// <summary>
    /// Property names are snake_case as written, so Json.NET writes and reads JSON keys with
    /// exactly these names.
    /// </summary>
    public class ThemeVariables
    {
        public bool dark_theme { get; set; }
        public string accent1 { get; set; }
        public string accent2 { get; set; }
        public string content_bg { get; set; }
        public string panels_bg { get; set; }
        public string content_text { get; set; }
        public string text_contrast { get; set; }
        public string nav_bg { get; set; }
        public string nav_text { get; set; }
        public string portal_header_bg { get; set; }
        public string portal_header_text { get; set; }
        public string toolbar_bg { get; set; }
        public string toolbar_text { get; set; }
    }

    public class Theme : ICloneable
    {
        /// <summary>
        /// Within the shown code, only GetVariables, SetVariables and Clone read or write this
        /// field.
        /// </summary>
        [Mapped]
        private byte[] Data;

        public string PluginVersion { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public byte[] Snapshot { get; set; }

        public ThemeVariables GetVariables()
        {
            // Null or zero-length data gives null without trying to deserialize.
            if (Data == null || !Data.Any())
            {
                return null;
            }

            return JsonConvert.DeserializeObject<ThemeVariables>(Encoding.UTF8.GetString(Data));
        }

        public void SetVariables(ThemeVariables variables)
        {
            if (variables == null)
            {
                // Passing null clears the stored data, so a later GetVariables returns null.
                Data = null;
                return;
            }

            Data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(variables));
        }

        public object Clone()
        {
            // The Data and Snapshot arrays are shared by reference with the clone, not copied.
            Theme theme = new Theme()
            {
                PluginVersion = this.PluginVersion,
                Name = this.Name,
                DisplayName = this.DisplayName,
                Data = this.Data,
                Snapshot = this.Snapshot
            };
            return theme;
        }
    }
}
