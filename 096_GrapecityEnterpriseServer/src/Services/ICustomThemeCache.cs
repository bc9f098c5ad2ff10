/*
 * Contract for a cache of custom themes that can be looked up by name, listed, cleared, checked
 * for emptiness and initialized.
 */
using System.Collections;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services
{
    public interface ICustomThemeCache
    {
        bool IsEmpty { get; }
        void Clear();
        IEnumerable<CustomThemeDTO> GetAll();
        bool TryGetValue(string name, out CustomThemeDTO result);
        void InitSettingsGroup();
    }
}
