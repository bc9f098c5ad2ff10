/*
 * Declares the contract for a cache of custom portal themes, with clearing, lookup by name and
 * rebuilding of the theme settings list, plus the record each cached theme is held as.
 */
using System;
using System.Collections.Generic;
using Grapecity.Enterprise.Server.Storage;

namespace Grapecity.Enterprise.Server.Services {
    public interface ICustomThemeCache {
        void Clear();

        bool IsEmpty { get; }

        IEnumerable<CustomThemeDTO> GetAll();

        bool TryGetValue(string name, out CustomThemeDTO result);

        void InitSettingsGroup();
    }

    public class CustomThemeDTO {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string PluginVersion { get; set; }

        public ThemeVariables ThemeVariables { get; set; }

        public DateTime Modified { get; set; }
    }
}
