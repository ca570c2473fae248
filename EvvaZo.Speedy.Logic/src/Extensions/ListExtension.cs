/*
 * Treats a null list the same as one with no items.
 */
using System.Collections.Generic;

namespace EvvaZo.Speedy.Logic.Extensions
{
    internal static class ListExtension
    {
        public static bool IsNullOrEmpty<T>(this List<T> me) => me == null || me.Count == 0;
    }
}
