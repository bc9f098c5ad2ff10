/*
 * Input for checking whether an uploaded document already exists, keyed either by name or by id.
 * The constructor used decides KeyType and which extra field is filled.
 */
using System.IO;

namespace Grapecity.Enterprise.Server.Storage
{
    public class ExistenceValidationContext
    {
        public string Key { get; }
        public string DocumentType { get; }
        public object ExtendedDocumentInfo { get; }

        public Stream DocumentStream { get; }

        public ExistenceValidationKeyType KeyType { get; }

        /// <summary>
        /// Name lookup: Key holds the name and DocumentStream stays null.
        /// </summary>
        public ExistenceValidationContext(string name, string documentType, object extendedDocumentInfo)
        {
            this.Key = name;
            this.DocumentType = documentType;
            this.ExtendedDocumentInfo = extendedDocumentInfo;
            this.KeyType = ExistenceValidationKeyType.Name;
        }

        /// <summary>
        /// Id lookup: Key holds the id and ExtendedDocumentInfo stays null. A bare null third
        /// argument picks this overload, because Stream is more specific than object.
        /// </summary>
        public ExistenceValidationContext(string id, string documentType, Stream documentStream)
        {
            this.Key = id;
            this.DocumentType = documentType;
            this.DocumentStream = documentStream;
            this.KeyType = ExistenceValidationKeyType.Id;
        }

    }
}
