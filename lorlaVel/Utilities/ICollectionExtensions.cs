/*
 * Extension helpers for in-place work on caller-owned collections: adding only absent items,
 * finding an index by predicate, indexed and one-at-a-time async iteration, fluent adding and
 * truncating the tail. AsReadOnly is the one helper that returns a view or copy rather than
 * changing the collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace lorlaVel.Utilities
{
    // ReSharper disable once InconsistentNaming 
    public static class ICollectionExtensions
    {
        /// <summary>
        /// Contains sees items added earlier in this loop, so a value repeated in values is added
        /// once; for a List&lt;T&gt; each check is a linear scan.
        /// </summary>
        public static void AddMissing<T>(this ICollection<T> list, IEnumerable<T> values)
        {
            foreach (var val in values)
            {
                if (!list.Contains(val))
                    list.Add(val);
            }
        }

        /// <summary>
        /// Counts positions while enumerating and returns the first match, or -1 for no match or an
        /// empty list; e.g. [3,5,7] with x &gt; 4 gives 1.
        /// </summary>
        public static int IndexOf<T>(this IList<T> list, Predicate<T> predicate)
        {
            var index = 0;
            foreach (var val in list)
            {
                if (predicate(val))
                    return index;
                
                index++;
            }

            return -1;
        }

        public static void ForEach<T>(this ICollection<T> list, Action<T, int> action)
        {
            var i = 0;
            foreach (var val in list)
            {
                action(val, i++);
            }
        }

        /// <summary>
        /// Each action is awaited before the next starts, so actions run one at a time in
        /// enumeration order, and continuations do not resume on the captured context.
        /// </summary>
        public static async Task ForEachAsync<T>(this ICollection<T> list, Func<T, Task> asyncAction)
        {
            foreach (var item in list)
            {
                await asyncAction(item).ConfigureAwait(false);
            }
        }


        /// <summary>
        /// A List&lt;T&gt; is wrapped without copying, so later changes show through; any other
        /// collection is copied into a new list, giving a snapshot.
        /// </summary>
        public static IReadOnlyList<T> AsReadOnly<T>(this ICollection<T> list)
        {
            if (list is List<T> lst)
                return lst.AsReadOnly();

            return list.ToList().AsReadOnly();
        }
        /// <summary>
        /// Returns member so it can be added and used in one expression.
        /// </summary>
        public static T AddTo<T>(this T member, ICollection<T> list)
        {
            list.Add(member);
            return member;
        }

        /// <summary>
        /// Removes from the end down to index, keeping the items before it; with Count 5 and index
        /// 2 it removes positions 4, 3 and 2. A negative index clears the list and an index at or
        /// past Count removes nothing.
        /// </summary>
        public static void TruncateAt<T>(this IList<T> list, int index)
        {
            for (var i = list.Count - 1; i >= Math.Max(index, 0); i--)
                list.RemoveAt(i);
        }
    }
}
