using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.Models
{
    /// <summary>
    /// One page of search results: the search it answers, the total count of matches and the page's models.
    /// </summary>
    public class ModelSearchResponse<TModel> : SearchModel, IListResponse<TModel>
    {
        public ModelSearchResponse()
        {
        }

        public ModelSearchResponse(SearchModel search, int total, IEnumerable<TModel> models)
        {
            if (search != null)
            {
                SearchText = search.SearchText;
                SearchType = search.SearchType;
                OrderBy = search.OrderBy;
                OrderType = search.OrderType;
                Paging = search.Paging;
                PageNumber = search.PageNumber;
                PageSize = search.PageSize;
            }

            Total = total;
            Models = models;
        }

        public int Total { get; set; }

        public IEnumerable<TModel> Models { get; set; }
    }
}
