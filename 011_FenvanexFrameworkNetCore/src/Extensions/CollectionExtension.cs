using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using Fenvanex.Framework.Net.Core.Helpers;

namespace Fenvanex.Framework.Net.Core.Extensions
{
    /// <summary>
    /// Sorting, filtering and paging helpers over IEnumerable. Results are deferred, so selectors
    /// and cached delegates run only when the caller enumerates.
    /// </summary>
    public static class CollectionExtension
    {
        /// <summary>
        /// Extension method to filter a list based on a mixed search string.
        /// Uses a text aggregation selector to retrieve the searchable content of the object.
        /// </summary>
        /// <typeparam name="T">The type of elements in the list.</typeparam>
        /// <param name="list">The list of elements.</param>
        /// <param name="stringAggregation">A function returning the fields to search within.</param>
        /// <param name="filter">The search criteria.</param>
        /// <returns>Filtered elements.</returns>
        public static IEnumerable<T> FilterWithText<T>(this IEnumerable<T> list, Func<T, string> stringAggregation, string filter)
        {
            // A null, empty or whitespace filter returns the input sequence itself, with nothing
            // filtered.
            if (string.IsNullOrWhiteSpace(filter))
                return list;

            //Retrieve the different parts of the search
            var filterValues = filter
        .Split(' ')
        .Where(s => !string.IsNullOrWhiteSpace(s))
        .Select(s => s.RemoveDiacritics(true).ToUpperInvariant())
        .ToArray();

            // Tokens are split on spaces only and normalized once, outside the per-item lambda.
            // Every token must occur in the item's text, so tokens combine with AND.
            return list.Where(o =>
            {
                var target = stringAggregation(o);
                // Items whose aggregated text is null or whitespace never match, because the
                // filter is known to be non-empty here.
                if (string.IsNullOrWhiteSpace(target))
                    return false;

                string normalizedTarget = target.RemoveDiacritics(true).ToUpperInvariant();
                // Both sides get RemoveDiacritics(true) and ToUpperInvariant, so the ordinal
                // Contains ignores case.
                return filterValues.All(f => normalizedTarget.Contains(f));
            });
        }

        #region /* Filtering */
        /// <summary>
        /// Holds one compiled predicate per element type. It is built on first use for a given T
        /// and shared across calls and threads.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, Delegate> _filterCache = new();

        /// <summary>
        /// Advanced filtering on an IEnumerable list using Expression Trees (Zero Reflection after first call).
        /// </summary>
        /// <typeparam name="T">The type of elements in the list.</typeparam>
        /// <param name="collection">The collection of elements.</param>
        /// <param name="searchTerm">The search criteria.</param>
        /// <returns>Filtered list.</returns>
        public static IEnumerable<T> FilterList<T>(this IEnumerable<T> collection, string searchTerm)
        {
            if (string.IsNullOrWhiteSpace(searchTerm))
                return collection;

            var parts = RegexHelper.SplitSearchTerm(searchTerm);

            // On récupère le prédicat compilé en cache
            var predicate = (Func<T, string, bool>)_filterCache.GetOrAdd(typeof(T), _ => CompileFilterPredicate<T>());

            // Each part must match at least one string property: parts combine with AND,
            // properties with OR. A part is normalized here and again inside the compiled
            // predicate.
            return collection.Where(item => parts.All(part => predicate(item, part.RemoveDiacritics(true))));
        }

        /// <summary>
        /// Builds item =&gt; false || (p1 != null &amp;&amp; RemoveDiacritics(p1,
        /// true).Contains(RemoveDiacritics(search, true))) || ... over the public instance string
        /// properties. With no such properties the body stays the constant false, so any non-empty
        /// search returns nothing.
        /// </summary>
        private static Delegate CompileFilterPredicate<T>()
        {
            var itemParam = Expression.Parameter(typeof(T), "item");
            var searchParam = Expression.Parameter(typeof(string), "searchTerm");

            // Accès méthodes
            var searchMethodInfo = typeof(StringExtensions).GetMethod("RemoveDiacritics", [typeof(string), typeof(bool)])
                ?? throw new InvalidOperationException("Méthode RemoveDiacritics introuvable.");

            var containsMethodInfo = typeof(string).GetMethod("Contains", [typeof(string)])
                ?? throw new InvalidOperationException("Méthode String.Contains introuvable.");

            var removeDiacriticsCall = Expression.Call(searchMethodInfo, searchParam, Expression.Constant(true));

            var stringProps = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.PropertyType == typeof(string));

            Expression fullExpression = Expression.Constant(false);

            foreach (var prop in stringProps)
            {
                var propAccess = Expression.Property(itemParam, prop);
                var propSearchableCall = Expression.Call(typeof(StringExtensions), "RemoveDiacritics", null, propAccess, Expression.Constant(true));

                // AndAlso short-circuits, so a null property never reaches RemoveDiacritics. The
                // getter runs twice for each property.
                var propCondition = Expression.AndAlso(
                    Expression.NotEqual(propAccess, Expression.Constant(null, typeof(string))),
                    Expression.Call(propSearchableCall, containsMethodInfo, removeDiacriticsCall)
                );

                fullExpression = Expression.OrElse(fullExpression, propCondition);
            }

            return Expression.Lambda<Func<T, string, bool>>(fullExpression, itemParam, searchParam).Compile();
        }

        /// <summary>
        /// True for any value that starts with "DESC" in any case, such as "desc" or "Descending".
        /// Null or any other value sorts ascending.
        /// </summary>
        private static bool GetIsSortDescending(string? sortDirection)
            => sortDirection?.StartsWith("DESC", StringComparison.OrdinalIgnoreCase) ?? false;
        #endregion

        #region /* Sorting */
        /// <summary>
        /// Keyed by element type and the column text exactly as passed. The property lookup ignores
        /// case, so "name" and "Name" make two entries that resolve to the same property.
        /// </summary>
        private static readonly ConcurrentDictionary<(Type, string), object> _lambdaCache = new();

        public static IEnumerable<T> CustomOrderBy<T>(this IEnumerable<T> list, string sortColumn, string? sortDirection)
        {
            if (string.IsNullOrWhiteSpace(sortColumn))
                return list;

            // Cache the lambda for performance
            var key = (typeof(T), sortColumn);
            var lambda = (Func<T, object>)_lambdaCache.GetOrAdd(key,
                k => CreateLambda<T>(sortColumn));

            return GetIsSortDescending(sortDirection) ? list.OrderByDescending(lambda) : list.OrderBy(lambda);
        }

        public static IOrderedEnumerable<T> CustomThenBy<T>(this IOrderedEnumerable<T> list, string sortColumn, string? sortDirection)
        {
            if (string.IsNullOrWhiteSpace(sortColumn))
                return list;

            // Cache the lambda for performance
            var key = (typeof(T), sortColumn);
            var lambda = (Func<T, object>)_lambdaCache.GetOrAdd(key,
                k => CreateLambda<T>(sortColumn));

            return GetIsSortDescending(sortDirection) ? list.ThenByDescending(lambda) : list.ThenBy(lambda);
        }

        /// <summary>
        /// Matches the column name case-insensitively. An unknown name falls back to a property
        /// named Id, then to the first public property, and that fallback is cached like a real
        /// match. Value-type keys are boxed by the conversion to object.
        /// </summary>
        private static Func<T, object> CreateLambda<T>(string propertyName)
        {
            var type = typeof(T);
            var param = Expression.Parameter(type, "o");
            var prop = type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(p => string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase));

            if (prop is null)
            {
                prop = type.GetProperties().FirstOrDefault(p => p.Name.Equals("Id", StringComparison.OrdinalIgnoreCase))
                        ?? type.GetProperties().FirstOrDefault(); // Last resort
                // A type with no public properties sorts by the item itself.
                if (prop is null)
                    return o => o!;
            }

            var body = Expression.Property(param, prop);
            var convert = Expression.Convert(body, typeof(object));
            return Expression.Lambda<Func<T, object>>(convert, param).Compile();
        }
        #endregion

        /// <summary>
        /// Splits a sequence of data <paramref name="list"/> into a list representing a given page.
        /// For example, Paginate(2, 10) will render the second 10 items.
        /// </summary>
        /// <typeparam name="T">Type of list</typeparam>
        /// <param name="list">The collection of elements to paginate.</param>
        /// <param name="pageNumber">The current page number (starting at 1).</param>
        /// <param name="pageSize">The number of items to display per page.</param>
        /// <returns>A collection corresponding to the requested page subset.</returns>
        /// <exception cref="ArgumentNullException">Thrown if the list is null</exception> 
        public static IEnumerable<T> Paginate<T>(this IEnumerable<T> list, int pageNumber, int pageSize)
        {
            if (list == null)
                throw new ArgumentNullException(nameof(list));

            // Out-of-range input is clamped: a page below 1 becomes page 1 and a size below 1
            // becomes 10. Example: page 3 with size 10 skips 20 items and takes 10.
            pageNumber = pageNumber < 1 ? 1 : pageNumber;
            pageSize = pageSize < 1 ? 10 : pageSize;

            int skipAmount = (pageNumber - 1) * pageSize;

            return list.Skip(skipAmount)
                    .Take(pageSize);
        }
    }
}
