/*
 * Validates the manifest of an uploaded language package and wires FileArchitectureValidator in as
 * the next link of the chain. The checks run in a fixed order and stop at the first failure:
 * presence, edition against the server's ProductEdition, language code syntax and culture,
 * reserved codes, then codes the support language service already knows. Failures here carry no
 * warnings.
 */
using Grapecity.Enterprise.Server.Services.LanguagePackageService.Interfaces;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Configuration;
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services.LanguagePackageService.Validator
{
    public class ManifestValidator : AbstractLanguagePackageValidator
    {
        /// <summary>
        /// Any character other than ASCII letters, digits and '-' makes a language code invalid.
        /// </summary>
        private static readonly Regex _InvalidCharacterReg = new(@"[^0-9a-zA-Z-]", RegexOptions.Compiled);
        ISupportLanguageService _supportLanguageService;

        public ManifestValidator(IOfficialLanguagePackageManagementService officialLangPackService, IConfiguration configure, IStorageSession session, ISupportLanguageService supportLanguageService) : base(officialLangPackService, configure, session) 
        {
            this._nextValidator = new FileArchitectureValidator(officialLangPackService, configure, session);
            this._supportLanguageService = supportLanguageService;
        }

        public override async Task<ValidateResult> ValidateInnerAsync(LanguagePackageInstance packageInstance)
        {
            var manifest = packageInstance.Manifest;
            if (manifest == null)
            {
                _logger.Error("manifest validate error: manifest is null.");
                var error = new ValidateError(100201, "manifest validate error: manifest is null.");
                return new ValidateResult(false, error);
            }

            // XOR fails when exactly one side is English. An EN server rejects a manifest whose
            // edition is not "en", and a non-EN server rejects "en"; the edition comparison
            // ignores case.
            if (_isEnEdition ^ string.Equals(manifest.Edition, "en", StringComparison.InvariantCultureIgnoreCase))
            {
                _logger.Error("manifest validate error: the language package is not applicable to current Cyravex edition.");
                var error = new ValidateError(100208, "The language pack does not match the Cyravex Edition.");
                return new ValidateResult(false, error);
            }

            var isLCValid = IsLanguageCodeValid(manifest.LanguageCode);

            if (!isLCValid)
            {
                var error = new ValidateError(100205, "The language code does not comply with the rfc4646 specification and the i18next rule or there is no any culture responded to the language code.", new { manifest.LanguageCode });
                return new ValidateResult(false, error);
            }

            // check reserved language code
            var reservedCodes = _supportLanguageService.ReservedLanguageCodes;
            // string.Equals here is ordinal and case-sensitive, so this step catches only exact
            // matches with a reserved code.
            if (reservedCodes.Any((lc) => string.Equals(lc, manifest.LanguageCode)))
            {
                _logger.Error("manifest validate error: The language code is reserved.");
                var error = new ValidateError(100210, "The language code is reserved.", new { manifest.LanguageCode });
                return new ValidateResult(false, error);
            }

            // Any code the support language service already resolves is treated as a duplicate,
            // whatever value it holds.
            if (_supportLanguageService.TryGetValue(manifest.LanguageCode, out _))
            {
                _logger.Error("manifest validate error: The language code is duplicated.");
                var error = new ValidateError(100206, "The language code is duplicated.", new { manifest.LanguageCode });
                return new ValidateResult(false, error);
            }

            return new ValidateResult(true);
        }

        /// <summary>
        /// A code passes only if it is non-empty, has no leading or trailing '-' or space, and
        /// constructs a CultureInfo. It must also use only letters, digits and '-', and already be
        /// in the form FormatLanguageCode returns. Example: "-fr" fails the trim test, and "zh_TW"
        /// cannot pass because '_' is outside the allowed characters.
        /// </summary>
        private bool IsLanguageCodeValid(string? languageCode)
        {
            if (string.IsNullOrEmpty(languageCode))
            {
                return false;
            }

            if (languageCode.Trim(new[] { '-', ' ' }) != languageCode)
            {
                return false;
            }

            // the string must is a valid language code
            try
            {
                // The CultureInfo is built only to reject codes the runtime refuses; its value is
                // not used.
                var cultureInfo = new CultureInfo(languageCode);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "[custom language package] there is no any culture responded to the language code: {languageCode}", languageCode);
                return false;
            }
            var isInvalid = _InvalidCharacterReg.IsMatch(languageCode);
            return !isInvalid && _supportLanguageService.FormatLanguageCode(languageCode) == languageCode;
        }

    }
}
