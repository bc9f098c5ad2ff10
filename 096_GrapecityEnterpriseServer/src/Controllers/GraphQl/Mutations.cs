/*
 * Defines reply shapes for GraphQL mutations. Each one wraps a single id, a list of ids or a list
 * of enveloped tags. Every resolver returns context.Source unchanged, so whatever the mutation
 * resolver returns becomes the value the client reads under the field name.
 */
using GraphQL.Types;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Storage;
using System.Collections.Generic;
using GraphQL;
using static Grapecity.Enterprise.Server.Controllers.GraphQl.Mutations;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    //DeleteReply
    class DeletedReplyType : ObjectGraphType<string>
    {
        public DeletedReplyType()
        {
            // Non-null field: a mutation that hands back a null id makes this reply fail instead
            // of returning null.
            Field<NonNullGraphType<StringGraphType>>("deleted_id", resolve: x => x.Source);
        }
    }

    class BatchDeletedReplyType : ObjectGraphType<List<string>>
    {
        public BatchDeletedReplyType()
        {
            // The list passes through as given, including any duplicates or an empty list, and a
            // null list resolves to null.
            Field<ListGraphType<StringGraphType>>("deleted_ids", resolve: x => x.Source);
        }
    }
    //RestoreReply
    class RestoredReplyType : ObjectGraphType<string>
    {
        public RestoredReplyType()
        {
            Field<NonNullGraphType<StringGraphType>>("restored_id", resolve: x => x.Source);
        }
    }

    class BatchRestoredReplyType : ObjectGraphType<List<string>>
    {
        public BatchRestoredReplyType()
        {
            Field<ListGraphType<StringGraphType>>("restored_ids", resolve: x => x.Source);
        }
    }
    //SetFontOriginalNameReply
    class SetFontOriginalNameType : ObjectGraphType<string>
    {
        public SetFontOriginalNameType()
        {
            // Unlike the other single-id replies, this field is nullable, so a null source simply
            // yields null.
            Field<StringGraphType>("setFontname_id", resolve: x => x.Source);
        }
    }

    /// <summary>
    /// 批量删除标签
    /// </summary>
    class DeleteTagReplyType : ObjectGraphType<List<string>>
    {
        public DeleteTagReplyType()
        {
            // It has the same shape as BatchDeletedReplyType but is a separate type for tag
            // deletion.
            Field<ListGraphType<StringGraphType>>("deleted_ids", resolve: x => x.Source);
        }
    }

    class MoveTagReplyType : ObjectGraphType<List<Envelope<Tag>>>
    {
        public MoveTagReplyType()
        {
            // Each Envelope<Tag> in the list is resolved by TagType, so the reply carries full tag
            // objects rather than ids.
            Field<ListGraphType<TagType>>("moved_tags", resolve: x => x.Source);
        }
    }
}
