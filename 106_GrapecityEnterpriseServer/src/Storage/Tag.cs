using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace Grapecity.Enterprise.Server.Storage
{
    /// <summary>
    /// The class of tag to manipulate.
    /// </summary>
    [RowAccessControl]
    public class Tag
    {
        /// <summary>
        /// Gets/sets the parent id of the tag.
        /// </summary>
        [ForeignKey(typeof(Tag), true)]
        public string ParentId
        {
            get; set;
        }

        /// <summary>
        /// Gets/sets the name of the tag.
        /// </summary>
        [Index(false)]
        public string Name
        {
            get; set;
        }

        /// <summary>
        /// Gets/sets the CSS class of it's icon.
        /// </summary>
        public string IconCssClass
        {
            get; set;
        }

        /// <summary>
        /// Gets/sets the the order in it's group(being classed by related to the same parent).
        /// </summary>
        public int Order
        {
            get; set;
        }

        /// <summary>
        /// Gets/sets the unique name in the uri type.
        /// </summary>
        public string UrlName
        {
            get; set;
        }

        /// <summary>
        /// Gets/sets the color of it's icon.
        /// </summary>
        public string Color
        {
            get; set;
        }

        /// <summary>
        /// Gets/sets the property to detect a favorite.
        /// </summary>
        public bool IsFavorites { get; set; }

        /// <summary>
        /// Gets/sets the property to detect a personal tag.
        /// </summary>
        public bool IsPersonal { get; set; }

        /// <summary>
        /// Gets/sets the id of the group of the user.
        /// </summary>
        public string OrganizationId
        {
            get; set;
        }
    }
}
