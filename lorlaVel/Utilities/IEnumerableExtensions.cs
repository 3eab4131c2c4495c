/*
 * LINQ-style sequence helpers: null-tolerant emptiness checks, filtering, splitting, a nullable
 * first-match and merging two sequences by a matching function. Merge and SplitList enumerate
 * their inputs at once and return lists, while AsEnumerable, Resolve, NotNull and OptionalAppend
 * return deferred sequences that do their work only when enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace lorlaVel.Utilities
{
    public static class IEnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            foreach (var item in enumerable)
                action(item);
        }

        /// <summary>
        /// A count of 0 means no limit and returns the whole sequence; a negative count goes to
        /// Take, which yields nothing.
        /// </summary>
        public static IEnumerable<T> TakeMaxCount<T>(this IEnumerable<T> enumerable, int count)
        {
            if (count == 0)
                return enumerable;

            return enumerable.Take(count);
        }

        /// <summary>
        /// An extension method that converts a possibly null T into an Empty enumerable (instead of the default empty or null enumerable)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static IEnumerable<T> AsEnumerable<T>(this T value)
        {
            if (value is null)
                yield break;

            yield return value;
        }
      
        public static IEnumerable<T> Merge<T>(this IEnumerable<T> enumT1, IEnumerable<T> enumT2,
        Func<T, T, bool> comparisonFunction, Func<T, T, T> mergeAction)
        {
            // Both inputs are listed once so the nested scans below do not re-enumerate the
            // sources; inputs that are already IList<T> are used as they are.
            var list1 = GetEnumAsList(enumT1);
            var list2 = GetEnumAsList(enumT2);

            // Every item of the second list that matches t1 is folded into it with mergeAction,
            // starting from t1; e.g. A matching a1 and a2 gives mergeAction(mergeAction(A, a1),
            // a2), and an unmatched t1 stays unchanged.
            var mergedT1s = list1.Select(t1 => list2.Where(t2 => comparisonFunction(t1, t2)).Aggregate(t1, mergeAction)).ToList();

            // Second-list items that match no first-list item are appended after the merged ones;
            // a second-list item matching several first-list items is folded into each of them.
            return mergedT1s.Concat(list2.Where(t2 => !list1.Any(t1 => comparisonFunction(t1, t2)))).ToList();
        }

        private static IList<T> GetEnumAsList<T>(IEnumerable<T> tEnum)
        {
            if (tEnum is IList<T> tList)
                return tList;

            return tEnum.ToList();
        }

        /// <summary>
        /// Activate the resolver delegate for each time the enumerable is enumerated and return the result instead an unresolved reference to it.
        /// 
        /// The may be used to both resolve or populate cyclical object graphs
        /// 
        /// var enumerable = context.Authors.Select(a => new { Name = a.Name, Books = a.Books.Resolve(b => b) });
        /// 
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="source"></param>
        /// <param name="resolver">Invoked for each time the enumerable is enumerated</param>
        /// <returns></returns>
        public static IEnumerable<TSource> Resolve<TSource>(this IEnumerable<TSource> source, Func<TSource, TSource> resolver)
        {
            Guard.NotNull(source, nameof(source));
            Guard.NotNull(resolver, nameof(resolver));

            // The guards run here, outside the iterator, so null arguments throw at the call
            // rather than on first enumeration; resolver is invoked again on every enumeration.
            return ResolvingIterator(source, resolver);
        }

        private static IEnumerable<TSource> ResolvingIterator<TSource>(IEnumerable<TSource> source, Func<TSource, TSource> resolver)
        {
            foreach (TSource element in source)
            {
                yield return resolver(element);
            }
        }       

        /// <summary>
        /// Collections answer through Count without enumerating; other sequences are probed with
        /// Any, which starts enumerating a lazy sequence.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> enumerable) =>
            enumerable == null || (enumerable is ICollection<T> enumCollection
                ? enumCollection.Count == 0
                : !enumerable.Any());

        /// <summary>
        /// One pass puts each item in exactly one of the two lists, keeping source order in both.
        /// </summary>
        public static (IList<T> SelectedEnums, IList<T> NonSelectedEnums) SplitList<T>(this IEnumerable<T> enumerable, Func<T, bool> selector)
        {
            var selectedEnums = new List<T>();
            var nonSelectedEnums = new List<T>();
            foreach (var item in enumerable)
            {
                if (selector(item))
                    selectedEnums.Add(item);
                else
                    nonSelectedEnums.Add(item);
            }

            return (selectedEnums, nonSelectedEnums);
        }

        public static IEnumerable<T> NotNull<T>(this IEnumerable<T> enumerable) => enumerable.Where(t => t != null);

        public static bool None<T>(this IEnumerable<T> enumerable) => !enumerable.Any();
        public static bool None<T>(this IEnumerable<T> enumerable, Func<T, bool> predicate) => !enumerable.Any(predicate);
        /// <summary>
        /// Returns null rather than default(T), so a match equal to the default is told apart from
        /// no match; e.g. finding 0 in [1, 0] gives 0, not null.
        /// </summary>
        public static T? FirstOrNull<T>(this IEnumerable<T> source, Func<T, bool> predicate) where T : struct
        {
            Guard.NotNull(source, nameof(source));
            Guard.NotNull(predicate, nameof(predicate));

            foreach (T item in source)
            {
                if (predicate(item))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// A null value returns source as it is; otherwise value is appended lazily at the end.
        /// </summary>
        public static IEnumerable<TResult> OptionalAppend<TResult>(this IEnumerable<TResult> source, TResult value) where TResult : class
        {
            if (value is null)
                return source;

            return source.Append(value);
        }
    }
}
