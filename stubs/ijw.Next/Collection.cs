// Stands in for the ijw.Next library (no registry serves it): the collection helper the library calls.
using System;
using System.Collections.Generic;

namespace ijw.Next.Collection
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items) action(item);
        }
    }
}
