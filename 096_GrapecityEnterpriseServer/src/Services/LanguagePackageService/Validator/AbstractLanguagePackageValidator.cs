/*
 * Base of a chain of language package validators. Each link runs its own check through
 * ValidateInnerAsync and, on success, hands the same package instance to the next link set by
 * SetNext or by a subclass. ValidateInnerBaseAsync turns an exception from a subclass check into
 * failure code 100600. ValidateAsync turns any other exception, including one from later links,
 * into a failure with an empty ValidateError. Warnings live in per-instance lists that are never
 * cleared, so a reused instance keeps those from earlier runs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Services.LanguagePackageService.Interfaces;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Configuration;
using Serilog;

namespace Grapecity.Enterprise.Server.Services.LanguagePackageService.Validator
{
    public abstract class AbstractLanguagePackageValidator: ILanguagePackageValidator
    {
        public IOfficialLanguagePackageManagementService _officialLanguagePackService;
        public ILogger _logger;
        public string _cyravexVersion;
        public bool _isEnEdition;

        public List<ValidateWarning> _ownValidateWarnings;
        public ILanguagePackageValidator? _nextValidator;
        public IStorageSession _session;

        private List<ValidateWarning> _validateWarnings;

        public AbstractLanguagePackageValidator(IOfficialLanguagePackageManagementService officialLangPackService, IConfiguration configure, IStorageSession session) 
        {
            _officialLanguagePackService = officialLangPackService;
            _logger = Log.Logger;
            _cyravexVersion = string.IsNullOrEmpty(Startup.CyravexVersion) ? "0.0.0.1" : Startup.CyravexVersion;
            // Case-insensitive match of the ProductEdition setting against "EN"; a missing setting
            // yields false.
            _isEnEdition = System.StringComparer.InvariantCultureIgnoreCase.Equals(configure["ProductEdition"], "EN");
            _session = session;

            _ownValidateWarnings = new List<ValidateWarning>();
            _validateWarnings = new List<ValidateWarning>();
        }

        public ILanguagePackageValidator? GetNext() 
        {
            return _nextValidator;
        }

        public void SetNext(ILanguagePackageValidator nextValidator) 
        {
            _nextValidator = nextValidator;
        }

        public virtual async Task<ValidateResult> ValidateAsync(LanguagePackageInstance packageInstance) 
        {
            
            try 
            {
                // This link's warnings are collected first so that a failure can return them. On
                // success, the next link's result is returned as is and carries only that link's
                // warnings.
                var validateResult = await ValidateInnerBaseAsync(packageInstance);
                this._validateWarnings.AddRange(validateResult.Warnings);
                if (!validateResult.Success) 
                {
                    return new ValidateResult(false, this._validateWarnings, validateResult.Error);
                }

                var nextValidator = this.GetNext();

                if (nextValidator != null) 
                {
                    return await nextValidator.ValidateAsync(packageInstance);
                }

                _logger.Debug("there is not the next language package validator");
                return new ValidateResult(true, this._validateWarnings);
            } 
            catch (System.Exception ex) 
            { 
                _logger.Error("Validate error, message: {Message}", ex.Message);
                return new ValidateResult(false, this._validateWarnings, new ValidateError());
            }
        }

        public abstract Task<ValidateResult> ValidateInnerAsync(LanguagePackageInstance packageInstance);

        public virtual async Task<ValidateResult> ValidateInnerBaseAsync(LanguagePackageInstance packageInstance) 
        {
            try
            {
                return await ValidateInnerAsync(packageInstance);
            }
            catch (System.Exception ex) 
            { 
                _logger.Error("{validatorName} error: {message}", GetType().Name, ex.Message); 
            }
            // Reached only after a caught exception; it returns this link's own warnings with code
            // 100600.
            return new ValidateResult(false, this._ownValidateWarnings, new ValidateError(100600, "Unknown error."));
        }
    }
}
