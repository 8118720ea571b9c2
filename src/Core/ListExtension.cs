using System;
using System.Collections.Generic;

namespace Core
{
    public static class ListExtension
    {
        /// <summary>
        /// Appends items one at a time in source order.
        /// </summary>
        public static void AddRange<T>(this IList<T> dest, IList<T> source)
        {
            foreach (T item in source)
                dest.Add(item);
        }

        // Use SortBy in Linq style :
        // myArray.SortBy().SomeOtherMethod().WhatsoEver();
        public static T[] SortBy<T>(this T[] list)
        {
            Array.Sort(list);
            return list;
        }

        /// <summary>
        /// The shuffle random method is based on the fisher-yates shuffle.
        /// </summary>
        /// <typeparam name="T">The data type of the list you would like to shuffle</typeparam>
        /// <param name="dest">The list of your specified type</param>
        public static void Shuffle<T>(this IList<T> dest)
        {
            if (dest.Count == 0)
                return;

            // Two items are swapped half of the time.
            if (dest.Count == 2)
            {
                if (RandomLazy.Value.Next(2) == 1)
                    Swap(dest, 0, 1);
                return;
            }

            var rng = RandomLazy.Value;

            int i = dest.Count;
            while (i > 1)
            {
                // Picks k from 0 to i-1 and then decrements i, so position i is swapped with a
                // random earlier or equal index.
                int k = rng.Next(i--);

                Swap(dest, i, k);
            }
        }

        static void Swap<T>(IList<T> list, int p1, int p2)
        {
            var temp = list[p1];
            list[p1] = list[p2];
            list[p2] = temp;
        }

        /// <summary>
        /// Seeded from the current millisecond, so only 1000 different sequences are possible.
        /// </summary>
        static Lazy<Random> RandomLazy = new Lazy<Random>(() => new Random(DateTime.Now.Millisecond));
    }
}
