/*
 * Fills a paged search response from an in-memory sequence. It optionally filters by leading
 * letters, sorts by the request's sort member and order, records the total count, then pages the
 * results.
 */
using Fenvanex.Framework.Net.Core.Model.Service;

namespace Fenvanex.Framework.Net.Core.Extensions
{
    public static class SearchResponseExtensions
    {
        public static void FillFromQuery<TEntity>(this BaseSearchResponse<TEntity> response, BaseSearchRequest request, IEnumerable<TEntity> query, Func<TEntity, string> alphaPropertySelector = null) where TEntity : class
        {
            // The letter filter only applies when a selector is given. Items with a blank value
            // are dropped, and the rest must start with any of the letters, ignoring case.
            if (request.AlphaGroup != null && request.AlphaGroup.Any() && alphaPropertySelector != null)
            {
                query = query.Where(item =>
                {
                    var stringValue = alphaPropertySelector(item);

                    if (string.IsNullOrWhiteSpace(stringValue))
                        return false;

                    return request.AlphaGroup.Any(letter =>
                        stringValue.StartsWith(letter, StringComparison.OrdinalIgnoreCase));
                });
            }

            query = query.CustomOrderBy(request.SortMember, request.SortOrder);

            // The sequence is materialized once, so counting and paging do not re-run the filter
            // or sort.
            var results = query as IReadOnlyList<TEntity> ?? query.ToList();
            response.TotalItemsCount = results.Count;
            response.PageNumber = request.PageNumber;
            response.PageSize = request.PageSize;
            // TotalItemsCount is the count before paging. Without a positive page number and page
            // size, every item is returned.
            if (request.PageNumber > 0 && request.PageSize > 0)
            {
                response.Items = results.Paginate(request.PageNumber.Value, request.PageSize.Value).ToList();
            }
            else
            {
                response.Items = results.ToList();
            }
        }
    }
}
