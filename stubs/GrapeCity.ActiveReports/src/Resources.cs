// Stand-in for GrapeCity.ActiveReports resource location (the maker's reporting engine): a report
// asks its locator for images, subreports and other referenced resources by name.
using System;
using System.IO;

namespace GrapeCity.ActiveReports
{
    public class ResourceInfo
    {
        public ResourceInfo(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class Resource
    {
        public Resource(Stream value, Uri parentUri)
        {
            Value = value;
            ParentUri = parentUri;
        }

        public Stream Value { get; }

        public Uri ParentUri { get; }
    }

    public abstract class ResourceLocator
    {
        public abstract Resource GetResource(ResourceInfo resourceInfo);

        /// <summary>
        /// The locator a subreport's resources are looked up with.
        /// </summary>
        public virtual ResourceLocator Fork(string subreportName)
        {
            return this;
        }
    }

    /// <summary>
    /// Resolves absolute file and http(s) uris; anything else is not found (null).
    /// </summary>
    public class DefaultResourceLocator : ResourceLocator
    {
        public override Resource GetResource(ResourceInfo resourceInfo)
        {
            if (!Uri.TryCreate(resourceInfo?.Name, UriKind.Absolute, out var uri))
            {
                return null;
            }
            if (uri.IsFile)
            {
                return File.Exists(uri.LocalPath) ? new Resource(File.OpenRead(uri.LocalPath), uri) : null;
            }
            if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
            {
                using var client = new System.Net.Http.HttpClient();
                var bytes = client.GetByteArrayAsync(uri).GetAwaiter().GetResult();
                return new Resource(new MemoryStream(bytes), uri);
            }
            return null;
        }
    }
}
