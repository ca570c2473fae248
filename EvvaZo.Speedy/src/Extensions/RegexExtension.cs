/*
 * Runs a regex match and returns whether it succeeded, handing back the Match through an out
 * parameter.
 */
namespace EvvaZo.Speedy.Extensions
{
    using System.Text.RegularExpressions;

    internal static class RegexExtension
    {
        public static bool Match(this Regex regex, string input, out Match match)
        {
            match = regex.Match(input);

            return match.Success;
        }
    }
}
