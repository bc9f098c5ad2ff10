/*
 * Checks that each script resource file in an uploaded language package keeps the structure of the
 * same-path file in the official package for the manifest's Cyravex version and reference
 * language. Each ts/js entry is normalized and must open an exported object. It is then diffed
 * line by line against the official file. Deleted lines, added lines and changed keys before ':'
 * become warnings in the shared _ownValidateWarnings list, and the result stays successful. Only a
 * file result that fails or carries an error, or an exception while reading either package, fails
 * with code 100404.
 */
using Grapecity.Enterprise.Server.Services.LanguagePackageService.Interfaces;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Configuration;
using DiffPlex.DiffBuilder;
using DiffPlex.DiffBuilder.Model;
using Serilog.Events;
using System;
using System.Collections.Generic;
#nullable enable
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services.LanguagePackageService.Validator
{
    public class LocaleContentValidator : AbstractLanguagePackageValidator
    {
        public LocaleContentValidator(IOfficialLanguagePackageManagementService officialLangPackService, IConfiguration configure, IStorageSession session) : base(officialLangPackService, configure, session) { }

        /// <summary>
        /// Matches "export const Name = {" or "export const Name: Type = {" followed by whitespace,
        /// anywhere in the normalized text.
        /// </summary>
        public static Regex jsResourceContentRegex = new Regex(@"(export const \w+(\:\s\w+)? = {)\s", RegexOptions.Compiled);
        /// <summary>
        /// In multiline mode, removes each empty, whitespace-only or // comment line together with
        /// its newline, and every carriage return, so line endings do not disturb the diff.
        /// </summary>
        public static Regex removeBlankLineRegex = new Regex(@"^\s*(\/\/.*)?$\n|\r", RegexOptions.Multiline | RegexOptions.Compiled);

        public override async Task<ValidateResult> ValidateInnerAsync(LanguagePackageInstance packageInstance)
        {
            try
            {
                var archive = packageInstance.Archive;
                // Entries with an empty Name are directory entries and are skipped.
                var customPackEntries = archive.Entries.Where(e => !string.IsNullOrEmpty(e.Name));

                // official package
                var officePackArchive = await _officialLanguagePackService.ReadAsync(packageInstance.Manifest.CyravexVersion, packageInstance.Manifest.ReferenceLanguage);

                var officialPackEntries = officePackArchive.Entries.Where(e => !string.IsNullOrEmpty(e.Name));
                var invalidFiles = new List<ValidateResult>();
                foreach (var customEntry in customPackEntries)
                {
                    // GetEntry looks up by full path, so a custom file pairs only with the
                    // official file at the identical path. It returns null when there is none.
                    var officialEntry = officePackArchive.GetEntry(customEntry.FullName);
                    var validationResult = await ValidateTSAndJSFileAsync(customEntry, officialEntry);
                    if (!validationResult.Success || validationResult.Error != null)
                    {
                        invalidFiles.Add(validationResult);
                    }
                }

                if (invalidFiles.Any())
                {
                    // The failing file results are attached as context so every offending file is
                    // reported at once.
                    var error = new ValidateError(100404,
                        "Failed to validate the content of the resource file in the compressed package",
                        new { invalidFiles });
                    return new ValidateResult(false, this._ownValidateWarnings, error);
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions, such as an unreadable archive or a failed official package read,
                // become 100404 with the exception message.
                var error = new ValidateError(100404, ex.Message);
                return new ValidateResult(false, this._ownValidateWarnings, error);
            }

            return new ValidateResult(true, this._ownValidateWarnings);
        }

        private static SideBySideDiffBuilder _differ = new SideBySideDiffBuilder(null);
        public async Task<ValidateResult> ValidateTSAndJSFileAsync(ZipArchiveEntry customEntry,  ZipArchiveEntry? officialEntry)
        {
            // The test is on the last two letters of the name, not a dotted extension, so any name
            // ending in "ts" or "js" is checked; other entries pass untouched.
            if (!customEntry.Name.EndsWith("ts") && !customEntry.Name.EndsWith("js"))
            {
                return new ValidateResult(true);
            }
            // A missing counterpart gives warning 100405 and success, so extra files do not block
            // the check.
            if (officialEntry == null)
            {
                // there is no official file which matches the custom file. MAY BE OK
                var w = new ValidateWarning(100405, "no corresponding file in the official package.", new { customEntry.FullName });
                _ownValidateWarnings.Add(w);
                return new ValidateResult(true, this._ownValidateWarnings);
            }

            using (var stream = customEntry.Open())
            using (var reader = new StreamReader(stream))
            {
                var customFileContent = await (reader.ReadToEndAsync());

                // Only the custom text is normalized; the official text is diffed as read.
                customFileContent = removeBlankLineRegex.Replace(customFileContent, string.Empty).TrimEnd();
                var isMatch = jsResourceContentRegex.IsMatch(customFileContent);
                if (!isMatch)
                {
                    _logger.Error("[LocaleContentValidator] validate language package failed. the content of {FullName} is invalid.", customEntry.FullName);
                    // not an export statement, may be ok
                    var w = new ValidateWarning(100400, "no export object", new { customEntry.FullName });
                    _ownValidateWarnings.Add(w);
                    return new ValidateResult(true, this._ownValidateWarnings);
                }

                using (var officialStream = officialEntry.Open())
                using (var officialReader = new StreamReader(officialStream))
                {
                    var officialFileContent = await(officialReader.ReadToEndAsync());
                    // parse the official and the custom files and then do the contrasting
                    
                    var diff = _differ.BuildDiffModel(officialFileContent, customFileContent, true);

                    // no change
                    if (!diff.NewText.HasDifferences)
                    {
                        return new ValidateResult(true);
                    }

                    // check if there is difference of deleted lines.
                    var oldDeleted = diff.OldText.Lines.Where(l => l.Type == ChangeType.Deleted).ToList();
                    // Official lines that are blank or start with // may be dropped. Any other
                    // deleted line adds warning 100401 listing the deleted keys and ends the check
                    // for this file.
                    if (oldDeleted.Any(d => !string.IsNullOrEmpty(d.Text.Trim()) && !d.Text.Trim().StartsWith("//")))
                    {
                        var deletedKeys = oldDeleted.Where(d => !string.IsNullOrEmpty(d.Text.Trim())).Select(d => ExtractLoaleKey(d.Text));
                        this._logger.Error("[LocaleContentValidator] validate file {FullName} failed: lines in official pack are deleted. keys: {deletedKeys}", customEntry.FullName, string.Join(",", deletedKeys));
                        var w = new ValidateWarning(100401, "lines in official pack are deleted", new { customEntry.FullName, deletedKeys });
                        _ownValidateWarnings.Add(w);
                        return new ValidateResult(true, this._ownValidateWarnings);
                    }

                    var newInserted = diff.NewText.Lines.Where(l => l.Type == ChangeType.Inserted).ToList();
                    // Any non-blank line present only in the custom file adds warning 100402 with
                    // the keys of those lines.
                    if (newInserted.Any(i => !string.IsNullOrEmpty(i.Text.Trim())))
                    {
                        var redundantKeys = newInserted.Where(l => !string.IsNullOrEmpty(l.Text.Trim())).Select(l => ExtractLoaleKey(l.Text));
                        _logger.Error("[LocaleContentValidator] validate file {FullName} failed: There is new added line in custom pack that is not existed in official pack, keys: {redundantKeys}", customEntry.FullName, string.Join(",", redundantKeys));
                        var w = new ValidateWarning(100402, "There is new added line in custom pack that is not existed in official pack", new { customEntry.FullName, redundantKeys });
                        _ownValidateWarnings.Add(w);
                        return new ValidateResult(true, this._ownValidateWarnings);
                    }

                    var newModified = diff.NewText.Lines.Where(l => l.Type == ChangeType.Modified).ToList();
                    var oldModified = diff.OldText.Lines.Where(l => l.Type == ChangeType.Modified).ToList();
                    // Modified lines are paired by their order in the two lists, so the i-th
                    // changed custom line is compared with the i-th changed official line. Values
                    // may differ, but keys may not. Example: official "save: "Save"," against
                    // custom "save: "Sichern"," passes, while custom "store: "Save"," yields
                    // 100403.
                    for (int i = 0; i < newModified.Count; i++)
                    {
                        var customLine = newModified[i];
                        // The first line of the custom text is excluded from the key comparison.
                        if (customLine.Position != 1)
                        {
                            var officialLine = oldModified[i];
                            var officialLocaleKey = ExtractLoaleKey(officialLine.Text);
                            var customLocaleKey = ExtractLoaleKey(customLine.Text);
                            if (customLocaleKey != officialLocaleKey)
                            {
                                _logger.Error("[LocaleContentValidator] validate file {FullName} failed: The locale key {customLocaleKey} of line {customLine.Position} is changed.", customEntry.FullName, customLocaleKey);
                                var w = new ValidateWarning(100403, "locale key is modified", new { customEntry.FullName, officialLocaleKey, customLocaleKey });
                                _ownValidateWarnings.Add(w);
                                // Stops at the first changed key, so later changed keys in the
                                // same file are not reported.
                                return new ValidateResult(true, this._ownValidateWarnings);
                            }
                        }
                    }
                    return new ValidateResult(true);
                }
            }
        }

        /// <summary>
        /// Only names ending in "json" are read. After the same normalization, JObject.Parse throws
        /// on text that is not a JSON object; otherwise the result is success.
        /// </summary>
        public async Task<ValidateResult> ValidateJsonFile(ZipArchiveEntry customEntity, ZipArchiveEntry? officialEntity)
        {
            if (!customEntity.Name.EndsWith("json"))
            {
                return new ValidateResult(true);
            }

            using (var stream = customEntity.Open())
            using (var reader = new StreamReader(stream))
            {
                var customFileContent = await(reader.ReadToEndAsync());
                customFileContent = removeBlankLineRegex.Replace(customFileContent, string.Empty).TrimEnd();

                var json = Newtonsoft.Json.Linq.JObject.Parse(customFileContent);
            }
            return new ValidateResult(true);
        }


        /// <summary>
        /// Returns the text before the first ':' with leading whitespace trimmed, for example
        /// "save" from "  save: "Save",". A line with no ':' gives an empty string.
        /// </summary>
        private string ExtractLoaleKey(string lineText)
        {
            var index = lineText.IndexOf(':');
            if (index != -1)
            {
                var text = lineText.Substring(0, index);
                return text.TrimStart();
            }

            return string.Empty;
        }
    }
}
