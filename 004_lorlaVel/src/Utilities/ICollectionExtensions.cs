using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace lorlaVel.Utilities
{
    public static class ICollectionExtensions
    {
        #region "AddMissing" methods
        /// <summary>
        /// Loops through the specified values, and adds any of them that are not already in this (IColleciton)
        /// </summary>
        public static void AddMissing<T>(this ICollection<T> list, IEnumerable<T> values)
        {
            // Contains is checked against the list as it grows, so a value repeated in values is
            // added only once. The cost is one Contains call per value.
            foreach (T value in values)
            {
                if (list.Contains(value))
                    continue;
                list.Add(value);
            }
        }

        /// <summary>
        /// Returns the index of the first item in a list that matches the specified predicate
        /// </summary>
        /// <param name="predicate">Function that determines whether an item matches or not. x => x.Key == key</param>
        public static int IndexOf<T>(this IList<T> list, Predicate<T> predicate)
        {
            // The index follows enumeration order, which matches IList positions. The result is -1
            // when nothing matches, including for an empty list.
            int index = 0;
            foreach (T item in list)
            {
                if(predicate(item))
                    return index;
                index++;
            }
            return -1;
        }

        /// <summary>
        /// Performs the specified action on each element in the collection, passing the element's index.
        /// </summary>
        public static void ForEach<T>(this ICollection<T> list, Action<T, int> action)
        {
            int index = 0;
            foreach (T item in list)
            {
                action(item, index++);
            }
        }
       
        /// <summary>
        /// List.ForEachAsync when the action is an Async method
        /// </summary>
        public static async Task ForEachAsync<T>(this ICollection<T> list, Func<T, Task> asyncAction)
        {
            foreach(T item in list)
            {
                // Each action is awaited before the next starts, so items run one at a time and in
                // order. ConfigureAwait(false) lets the continuations run off the caller's
                // context.
                await asyncAction(item).ConfigureAwait(continueOnCapturedContext: false);
            }
        }
        #endregion

        /// <summary>
        /// Returns a read-only IList&lt;T&gt; wrapper for the current collection.
        /// </summary>
        /// <returns>
        /// A read-only IList&lt;T&gt; wrapper around the current collection.
        /// </returns>
        /// <remarks>This method returns a wrapper around the current list, so that changes made to the original backing list 
        /// are reflected in the readonly collection. Consumers of the method cannot add or remove items.</remarks>
        public static IReadOnlyList<T> AsReadOnly<T>(this ICollection<T> list)
        {
            // A List<T> is wrapped without copying. Any other collection is first copied with
            // ToList.
            if (list is List<T>)
                return ((List<T>)list).AsReadOnly();
            else
                return list.ToList().AsReadOnly();
        }

        /// <summary>
        /// Returns the member so the call can be chained, e.g. var item = new Item().AddTo(items).
        /// </summary>
        public static T AddTo<T>(this T member, ICollection<T> list)
        {
            list.Add(member);
            return member;
        }

        public static void TruncateAt<T>(this IList<T> list, int index)
        {
            // Removing from the end keeps the lower indexes valid. With Count 5 and index 2, items
            // 0 and 1 remain. An index at or above Count removes nothing, and an index of 0 or
            // less clears the list.
            for (int removedIndex = list.Count - 1; removedIndex >= Math.Max(index, 0); removedIndex--)
                list.RemoveAt(removedIndex);
        }
    }
}
