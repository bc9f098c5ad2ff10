namespace GrapeCity.Enterprise.Identity.Models
{
    /// <summary>
    /// Search, order and paging request; PageNumber is 1-based and paging applies only when Paging is true.
    /// </summary>
    public class SearchModel
    {
        public string SearchText { get; set; }

        public SearchType? SearchType { get; set; }

        public string OrderBy { get; set; }

        public OrderType OrderType { get; set; }

        public bool? Paging { get; set; }

        public int? PageNumber { get; set; }

        public int? PageSize { get; set; }
    }
}
