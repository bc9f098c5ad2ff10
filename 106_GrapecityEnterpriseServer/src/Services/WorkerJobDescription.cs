/*
 * Describes a job handed to a worker: target Uri, requirements, payload with its content type,
 * culture, document and tenant context.
 */
using System;

namespace Grapecity.Enterprise.Server.Services
{
    public class WorkerJobDescription
    {
        /// <summary>
        /// A fresh GUID string per instance, settable only inside the class; separate from the
        /// settable JobId.
        /// </summary>
        public string Id { get; private set; } = Guid.NewGuid().ToString();

        public string Uri { get; set; }

        public string WorkerRequirements { get; set; }

        public string ContentType { get; set; }

        public string Payload { get; set; }

        public string Culture { get; set; }

        public string JobId { get; set; }

        public string DocumentId { get; set; }

        public string DocumentName { get; set; }

        public string DocumentType { get; set; }

        public string JobCreator { get; set; }

        public string TenantId { get; set; }

        public string TenantPath { get; set; }
    }
}
