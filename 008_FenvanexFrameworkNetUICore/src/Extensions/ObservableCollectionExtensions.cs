using System.Collections.ObjectModel;

namespace Fenvanex.Framework.Net.UI.Core.Extensions
{

    public static class ObservableCollectionExtensions
    {
        public static void Sort<T, TKey>(this ObservableCollection<T> collection, Func<T, TKey> keySelector, bool descending = false)
        {
            if (collection == null) return;

            // A copy is sorted so the collection can be reordered in place with Move, raising move
            // notifications instead of a reset.
            var sorted = descending
                  ? collection.OrderByDescending(keySelector).ToList()
                  : collection.OrderBy(keySelector).ToList();

            for (int i = 0; i < sorted.Count; i++)
            {
                var item = sorted[i];
                // The search starts at i so items already placed are never picked again; each
                // pass costs O(n), making the sort O(n²).
                int oldIndex = i;
                while (!EqualityComparer<T>.Default.Equals(collection[oldIndex], item)) oldIndex++;

                if (oldIndex != i)
                {
                    collection.Move(oldIndex, i);
                }
            }
        }
    }
}
