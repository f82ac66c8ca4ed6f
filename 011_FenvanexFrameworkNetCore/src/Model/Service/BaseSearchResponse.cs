/*
 * Generic page of search results with paging fields and a total count.
 */
namespace Fenvanex.Framework.Net.Core.Model.Service
{
    public abstract class BaseSearchResponse<T>
    {
        public List<T> Items { get; set; }
        public int? PageNumber { get; set; }
        public int? PageSize { get; set; }
        public int? PageNumberSuggested { get; set; }
        public int TotalItemsCount { get; set; }

        protected BaseSearchResponse() { }
        /// <summary>
        /// Wraps a whole list without paging: three items give TotalItemsCount 3, a null list gives
        /// 0, and both paging fields end null.
        /// </summary>
        protected BaseSearchResponse(List<T>? items)
        {
            Items = items;
            TotalItemsCount = items != null ? items.Count() : 0;
            PageNumber = null;
            PageSize = null;
        }

    }
}
