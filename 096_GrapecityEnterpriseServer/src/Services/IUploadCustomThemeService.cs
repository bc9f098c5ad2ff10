/*
 * Contract for custom theme uploads held in sessions. The service creates, adds, updates, looks up
 * and removes upload and update contexts, finding them by session id with the Try pattern. The
 * upload context holds a class name, a version, theme variables, named CSS streams and a snapshot
 * stream in memory.
 */
using System;
using System.Collections.Generic;
using Grapecity.Enterprise.Server.Storage;
using System.IO;

namespace Grapecity.Enterprise.Server.Services 
{     

    public interface IUploadCustomThemeService
    {
        void Add(IUploadThemeContext context);
        void Add(UpdateThemeContext context);
        IUploadThemeContext CreateContext(string className, string version, ThemeVariables themeVariables);
        void Remove(IUploadThemeContext context);
        void Remove(UpdateThemeContext context);
        bool TryGetContext(string sessionId, out IUploadThemeContext context);
        bool TryGetUpdateContext(string sessionId, out UpdateThemeContext context);
        void Update(UpdateThemeContext context);
    }
    public interface IUploadThemeContext
    {
        string ClassName { get; }
        string SessionId { get; }
        ThemeVariables ThemeVariables { get; }
        string Version { get; }
        void AddCssFileStream(string name, MemoryStream stream);
        void ClearContents();
        /// <summary>
        /// The predicate is optional and defaults to null; any given predicate is tested against a
        /// CSS name.
        /// </summary>
        IEnumerable<(string cssName, MemoryStream cssFile)> GetCssFileStreams(Predicate<string> predicate = null);
        MemoryStream GetSnapshot();
        void SetSnapshot(MemoryStream stream);
        bool TryGetCssFileStream(string name, out MemoryStream stream);
    }
    /// <summary>
    /// State of a theme update: Running (0), Success (1) or Fail (2).
    /// </summary>
    public enum UpdateThemeState
    {
        Running, Success, Fail
    }
}
