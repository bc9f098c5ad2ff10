/*
 * Describes a static asset served for a plug-in, and defers reading its bytes to a delegate
 * supplied at creation. The public factories pick one of two private constructors by delegate
 * type: JsFile and CssFile pass a parameterless stream factory, while ThemeFile passes one that
 * takes a theme name, which also sets the theme flag. Both chain to a shared constructor that
 * validates the name and content type before the delegate is stored, and GetData later dispatches
 * on that flag.
 */
using System;
using System.IO;

namespace Grapecity.Enterprise.Server.Plugins
{
    /// <summary>
    /// Represents a plain asset which could be JS, CSS, image or other.
    /// </summary>
    public sealed class Asset
    {
        private readonly Func<Stream> _getContent;
        private readonly Func<string, Stream> _getContent2;
        private readonly bool _isTheme;
        private readonly bool _omitOnMobile;

        public AssetTarget Target { get; }

        public AssetType Type { get; }

        public string Name { get; }

        public string ContentType { get; }

        /// <summary>
        /// Non-theme assets ignore the theme argument; theme assets receive it as given, including
        /// null.
        /// </summary>
        public Stream GetData(string theme = null)
        {
            if (!_isTheme)
            {
                return _getContent();
            }
            else
            {
                return _getContent2(theme);
            }
        }

        public bool IsThemeCss { get { return _isTheme; } }

        public bool OmitOnMobile { get { return _omitOnMobile; } }

        /// <summary>
        /// Chaining runs the shared constructor first, so a null name fails before a null delegate
        /// is checked.
        /// </summary>
        private Asset(AssetTarget target, AssetType type, string name, string contentType, Func<Stream> getcontent, bool omitOnMobile = false) : this(target, type, name, contentType, false, omitOnMobile)
        {
            _getContent = getcontent ?? throw new ArgumentNullException("getcontent");
        }
        private Asset(AssetTarget target, AssetType type, string name, string contentType, Func<string, Stream> getcontent, bool omitOnMobile = false) : this(target, type, name, contentType, true, omitOnMobile)
        {
            _getContent2 = getcontent ?? throw new ArgumentNullException("getcontent");
        }
        private Asset(AssetTarget target, AssetType type, string name, string contentType, bool isTheme, bool omitOnMobile)
        {
            Target = target;
            Type = type;
            Name = name ?? throw new ArgumentNullException("name");
            ContentType = contentType ?? throw new ArgumentNullException("contentType");
            _isTheme = isTheme;
            _omitOnMobile = omitOnMobile;
        }

        public static Asset JsFile(AssetTarget target, string name, Func<Stream> getContent, bool omitOnMobile = false)
        {
            return new Asset(target, AssetType.Js, name, "application/javascript", getContent, omitOnMobile);
        }

        public static Asset CssFile(AssetTarget target, string name, Func<Stream> getContent, bool omitOnMobile = false)
        {
            return new Asset(target, AssetType.Css, name, "text/css", getContent, omitOnMobile);
        }

        /// <summary>
        /// Same asset type and content type as CssFile; only the delegate shape and the theme flag
        /// differ.
        /// </summary>
        public static Asset ThemeFile(AssetTarget target, string name, Func<string, Stream> getContent, bool omitOnMobile = false)
        {
            return new Asset(target, AssetType.Css, name, "text/css", getContent, omitOnMobile);
        }
    }
}
