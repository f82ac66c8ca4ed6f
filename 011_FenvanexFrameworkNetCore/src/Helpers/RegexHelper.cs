using System.Text.RegularExpressions;

namespace Fenvanex.Framework.Net.Core.Helpers
{
    public static class RegexHelper
    {
        private static readonly Regex SearchTermRegex = new("\"([^\"]+)\"|(\\S+)", RegexOptions.Compiled);

        /// <summary>
        /// Splits a search term on white space; a quoted phrase stays one part.
        /// </summary>
        public static List<string> SplitSearchTerm(string searchTerm)
            => SearchTermRegex.Matches(searchTerm ?? string.Empty)
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value)
                .ToList();
    }
}
