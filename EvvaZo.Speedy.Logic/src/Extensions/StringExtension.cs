/*
 * Splits on string separators and drops empty entries, so consecutive separators yield no blank
 * items.
 */
using System;

namespace EvvaZo.Speedy.Logic.Extensions
{
    internal static class StringExtension
    {
        public static string[] Split(this string me, params string[] separator) => me.Split(separator, StringSplitOptions.RemoveEmptyEntries);
    }
}
