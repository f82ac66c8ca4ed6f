/*
 * Turns a TimeSpan into French text, either as whole years of age or as a list of days, hours,
 * minutes and seconds joined with "et" before the last item.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fenvanex.Framework.Net.Core.Extensions
{
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// Récupère un age sous forme de nombre et d'unité.
        /// </summary>
        public static string ToReadableAgeString(this TimeSpan span)
        {
            // Whole days are divided by 365.25 and truncated: 730 days give 1.998, which becomes
            // "1 an". Zero or negative spans give "moins d'un an".
            int years = (int)(span.Days / 365.25);

            if (years <= 0)
                return "moins d'un an";

            return $"{years} {(years == 1 ? "an" : "ans")}";
        }

        /// <summary>
        /// Récupère une durée, par ex. 1 heure, 2 jours, 15 minutes, etc.
        /// </summary>
        public static string ToReadableString(this TimeSpan span)
        {
            List<string> result = [];
            TimeSpan timeSpan = span.Duration(); // Ensure positive time span.

            // Only non-zero units are listed, and milliseconds are ignored, so spans under one
            // second fall through to "0 seconde".
            if (timeSpan.Days > 0)
                result.Add($"{timeSpan.Days} jour{(timeSpan.Days > 1 ? "s" : "")}");
            if (timeSpan.Hours > 0)
                result.Add($"{timeSpan.Hours} heure{(timeSpan.Hours > 1 ? "s" : "")}");
            if (timeSpan.Minutes > 0)
                result.Add($"{timeSpan.Minutes} minute{(timeSpan.Minutes > 1 ? "s" : "")}");
            if (timeSpan.Seconds > 0)
                result.Add($"{timeSpan.Seconds} seconde{(timeSpan.Seconds > 1 ? "s" : "")}");

            if (result.Count == 0)
                return "0 seconde";

            // For example, 1 day, 2 hours and 5 seconds give "1 jour, 2 heures et 5 secondes".
            if (result.Count > 1)
            {
                string lastItem = result.Last();
                result.RemoveAt(result.Count - 1);
                return string.Join(", ", result) + " et " + lastItem;
            }

            return result[0];
        }
    }
}
