/*
 * Treats a null sequence and a sequence with no elements alike as empty.
 */
namespace EvvaZo.Speedy.Extensions
{
    using System.Collections.Generic;
    using System.Linq;

    internal static class IEnumerableExtension
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> me) => me == null || !me.Any();
    }
}
