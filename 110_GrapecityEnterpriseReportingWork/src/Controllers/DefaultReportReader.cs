/*
 * Turns a report stream into a page report model through the RDL persistence loader, and defines
 * the exception that the fetching code raises when a document or its description cannot be found.
 */
using System;
using System.IO;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using Grapecity.Enterprise.WorkerApp;

namespace Grapecity.Enterprise.ReportingWorker.Controllers
{
    internal static class DefaultReportReader
    {
        public static readonly Func<BelrovanResourceLocator, Func<Stream, DocumentDescription, Report>> Read =
            resourceLocator => (reportStream, description) =>
            {
                // Disposing the reader also disposes the stream it wraps.
                using var reader = new StreamReader(reportStream);
                return PersistenceFilter.Load(reader, resourceLocator, true);
            };
    }

    internal class FetcherException : Exception
    {
        public FetcherException(string message)
            : base(message)
        {
        }
    }}
