/*
 * Finds a dataset title that no other dataset document already uses, and defines an exception that
 * carries a ready bad-request result.
 */
using Grapecity.Enterprise.Server.Dataset;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Mvc;

#nullable enable

namespace Grapecity.Enterprise.Server.Dataset
{
    public partial class DatasetController : NoCacheControllerBase<DatasetController>
    {
        /// <summary>
        /// Avoid duplicated name
        /// </summary>
        internal static async Task<string> GetUniqueName(string id, string name, IStorageSession docSession)
        {
            // Collects the titles of documents typed "smdsc" with extension "smdsc" or ".smdsc",
            // skipping the document with the given id so that its own title never counts as a
            // clash.
            var names = await docSession
                .Query<Grapecity.Enterprise.Server.Storage.Document>()
                .Where(d =>
                    d.Value.DocumentType == "smdsc" &&
                    (d.Value.FileExt == "smdsc" || d.Value.FileExt == ".smdsc") && d.Id != id)
                .Select(d => d.Value.Title)
                .AsAsync(docSession)
                .ToListAsync();
            var newName = name;
            // Each suffix is built from the original name, so if "Sales" and "Sales(1)" are taken
            // the result is "Sales(2)".
            for (var index = 1; names.Contains(newName); newName = $"{name}({index++})") { }

            return newName;
        }

        /// <summary>
        /// Holds a BadRequestObjectResult inside the exception.
        /// </summary>
        private class StreamDataHostException : Exception
        {
            public BadRequestObjectResult BadRequest { get; }
            public StreamDataHostException(BadRequestObjectResult badRequest) => BadRequest = badRequest;
        }
    }
}
