// Stands in for the ijw.Next library (no registry serves it): the argument checks the library calls.
using System;

namespace ijw.Next
{
    public static class Guard
    {
        public static void ShouldBeNotNullArgument<T>(this T value, string name) where T : class
        {
            if (value == null) throw new ArgumentNullException(name);
        }

        public static void ShouldLessThan<T>(this T value, T other) where T : IComparable<T>
        {
            if (value.CompareTo(other) >= 0) throw new ArgumentOutOfRangeException(nameof(value), value, $"should be less than {other}");
        }

        public static void ShouldNotLessThan<T>(this T value, T other) where T : IComparable<T>
        {
            if (value.CompareTo(other) < 0) throw new ArgumentOutOfRangeException(nameof(value), value, $"should not be less than {other}");
        }

        public static void ShouldLargerThan<T>(this T value, T other) where T : IComparable<T>
        {
            if (value.CompareTo(other) <= 0) throw new ArgumentOutOfRangeException(nameof(value), value, $"should be larger than {other}");
        }
    }

    public static class DebugHelper
    {
        public static void WriteLine(string message, string category) => System.Diagnostics.Debug.WriteLine(message, category);
    }
}
