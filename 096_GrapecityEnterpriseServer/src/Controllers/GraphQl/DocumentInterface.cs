/*
 * Describes documents to GraphQL clients. DocumentInterface declares the shared fields of an
 * enveloped document. DocumentRefType turns a DocumentRefDescriptionExt into a "DocumentRef"
 * object, reading most values through its nested Description. PermissionEnum exposes the
 * minimal-permission flag as an enum value. The two description classes are plain data holders
 * that the reference resolvers read from.
 */
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Storage;
using GraphQL.Types;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    /// <summary>
    /// Fields here carry only a name, a type and a description, with no resolvers attached, so
    /// their values come from whichever object type implements this interface over
    /// Envelope&lt;Document&gt;.
    /// </summary>
    class DocumentInterface : InterfaceGraphType<Envelope<Document>>
    {
        public DocumentInterface()
        {
            Field<StringGraphType>("id", "Unique document identifier.");
            Field<StringGraphType>("type", "The type of the document.");
            Field<StringGraphType>("title", "The name (caption) of the document.");
            Field<StringGraphType>("description", "The description information of the document.");
            Field<StringGraphType>("ext", "The file extension of the document."); 
            Field<UserType>("created_by", "Document author.");
            Field<DateTimeGraphType>("created", "The date/time when document was created");
            Field<UserType>("modified_by", "The user who changed the document.");
            Field<DateTimeGraphType>("modified", "The date/time when document was last modified");
            Field<UserType>("deleted_by", "The user who deleted the document.");
            Field<DateTimeGraphType>("deleted", "The date/time when document was deleted");
            Field<ListGraphType<StringGraphType>>("custom_permissions", "The custom permissions");
            Field<StringGraphType>("effective_ops", "The list of operations allowed on document");
            Field<StringGraphType>("contenturl", "Gets the url to download content of the recent version of the document");
            Field<StringGraphType>("filename", "Gets the file name");
            Field<StringGraphType>("contenttype", "Gets the content type of the document");
            Field<SecurityInfoType>("security", "Information on owner and access control lists for document.");
            Field<ListGraphType<RevisionType>>("revisions", "List of available actions.");
            Field<ListGraphType<TagType>>("tags", "List of tags for the document");
            Field<ListGraphType<Scheduler.GraphQl.DocumentTaskType>>("tasks", "List of tasks for the document");
            // When a query leaves out includeIndirectReference, the argument arrives as false, so
            // only direct references are asked for unless the client opts in.
            Field<ListGraphType<DocumentRefType>>("references", "List of references to dependent documents", new QueryArguments()
            {
                new QueryArgument<BooleanGraphType>()
                {
                    Name="includeIndirectReference",
                    Description="Whether include the document indirect reference.",
                    DefaultValue=false
                }
            });
            Field<IntGraphType>("revisionNo", "Document revision.");
            Field<StringGraphType>("revisionContentUrl", "Gets the url to download content of the exact version of the document");
            // These flags are non-null, so an implementing type that resolves one of them to null
            // turns the field into a GraphQL error rather than an empty value.
            Field<NonNullGraphType<BooleanGraphType>>("isSystemReserved", "Whether the document is reserved for system use");
            Field<NonNullGraphType<BooleanGraphType>>("hideOnMobile", "Whether the document is hide in mobile");
            Field<StringGraphType>("meta", "Meta");
            Field<NonNullGraphType<BooleanGraphType>>("hideInDocumentPortal", "Whether the document is show on portal");
            Field<NonNullGraphType<BooleanGraphType>>("isResource", "Whether the document is a resource document");
            Field<StringGraphType>("organizationId", "Read only. The organization id of the creator.");
            Field<StringGraphType>("organizationIdPath", "Read only. The organization path of the creator.");
            Field<StringGraphType>("thumbnail", "The thumbnail of document.");
            Field<BooleanGraphType>("isApproval", "The draft`s status about this document, check is it approval");
            Field<StringGraphType>("draftId", "Unique document draft identifier.");
        }
    }
    /// <summary>
    /// The Name set below replaces the class-derived name in the schema. Every resolver reads
    /// context.Source, and all but isDirectChild, permission, contenturl and minimalPermission go
    /// through Description, so Description must be set.
    /// </summary>
    public class DocumentRefType : ObjectGraphType<DocumentRefDescriptionExt>
    {
        public DocumentRefType()
        {
            Name = "DocumentRef";
            Field<StringGraphType>("documentid", resolve: (context) =>
            {
                return context.Source.Description.DocumentId;
            });
            Field<StringGraphType>("resourcename", resolve: (context) =>
            {
                return context.Source.Description.ResourceName;
            });
            Field<StringGraphType>("resourcedoctype", resolve: (context) =>
            {
                return context.Source.Description.DocumentType;
            });
            Field<StringGraphType>("resourcedocname", resolve: (context) =>
            {
                return context.Source.Description.DocumentName;
            });
            Field<StringGraphType>("meta", resolve: (context) =>
            {
                return context.Source.Description.DocumentMeta;
            });
            Field<StringGraphType>("documentrev", resolve: (context) =>
            {
                // The integer revision is sent as text, so a DocumentRev of 3 reaches the client
                // as "3".
                return context.Source.Description.DocumentRev.ToString();
            });
            Field<BooleanGraphType>("isDirectChild", resolve: (context) =>
            {
                return context.Source.IsDirectChild;
            });
            Field<StringGraphType>("permission", resolve: (context) =>
            {
                return context.Source.Permission;
            });
            Field<StringGraphType>("contenturl", resolve: (context) =>
            {
                // The Uri is rendered with ToString, so ContentUri must be non-null for this field
                // to resolve.
                return context.Source.ContentUri.ToString();
            });
            Field<PermissionEnum>("minimalPermission", resolve: (context) =>
            {
                // Collapses the boolean into the enum: true gives READ and false gives NONE.
                // EXECUTE is declared in PermissionEnum but is never produced here.
                return context.Source.MinimalPermission ? DocumentRefEnums.READ : DocumentRefEnums.NONE;
            });
        }

        /// <summary>
        /// Maps the enum names NONE, EXECUTE and READ onto DocumentRefEnums values, each with an
        /// empty description.
        /// </summary>
        internal class PermissionEnum : EnumerationGraphType
        {
            public PermissionEnum()
            {
                Add("NONE", DocumentRefEnums.NONE, "");
                Add("EXECUTE", DocumentRefEnums.EXECUTE, "");
                Add("READ", DocumentRefEnums.READ, "");
            }
        }
    }



    public class DocumentRefDescription
    {
        public string DocumentId;
        public int DocumentRev;
        public string ResourceName;
        public string DocumentType;
        public string DocumentName;
        public string DocumentMeta;
    }

    /// <summary>
    /// MinimalPermission and IsDirectChild start as false, so an instance that never sets them
    /// resolves minimalPermission to NONE and isDirectChild to false.
    /// </summary>
    public class DocumentRefDescriptionExt
    {
        public DocumentRefDescription Description;
        public System.Uri ContentUri;
        public bool MinimalPermission = false;
        public bool IsDirectChild = false;
        public string Permission;
    }
}
