using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Annotations;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Xunit;

namespace Storage.Tests
{
    [TableName("comments"), Versioning]
    public class Comment
    {
        [ForeignKey(typeof(Note))]
        public string NoteId { get; set; }

        public string Text { get; set; }
    }

    public class Mends048Tests
    {
        [Theory]
        [InlineData("postgres")]
        [InlineData("mariadb")]
        public void Versioned_model_with_a_foreign_key_keeps_its_revisions(string kind)
        {
            using var store = new TestStore(kind, false, typeof(Comment));
            using var session = store.Open("alice", Roles.Administrator);

            var note = session.Add(new Note { Title = "n" });
            session.ApplyChanges();
            var comment = session.Add(new Comment { NoteId = note.Id, Text = "first" });
            session.ApplyChanges();
            var fetched = session.Fetch<Comment>(comment.Id);
            fetched.Value.Text = "second";
            session.Update(fetched);
            session.ApplyChanges();

            Assert.Equal(new[] { 1, 2 }, session.GetRevisions<Comment>(comment.Id).Select(r => r.Version).OrderBy(v => v));
            Assert.Equal(note.Id, session.Fetch<Comment>(comment.Id, 1).Value.NoteId);
        }

        [Fact]
        public void Cached_attachment_is_refused_through_another_collection()
        {
            using var store = new TestStore("postgres", attachmentCache: true);
            using var session = store.Open("alice", Roles.Administrator);

            var attachmentId = session.UploadAttachment<Note>(stream => stream.Write(new byte[] { 7 }));
            session.Add(new Note { Title = "with attachment" }, attachmentId);
            session.ApplyChanges();

            // The first read puts the single-chunk content into the cache.
            using (var content = session.GetAttachmentContentById<Note>(attachmentId))
            {
                Assert.Equal(7, content.ReadByte());
            }

            Assert.Throws<AttachmentNotBelongToCollectionException<Secret>>(() => session.GetAttachmentContentById<Secret>(attachmentId));
        }
    }
}
