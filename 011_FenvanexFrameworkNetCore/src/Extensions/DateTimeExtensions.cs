using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Fenvanex.Framework.Net.Core.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Month names come from the current culture, but title-casing always follows fr-FR rules,
        /// whatever the current culture is.
        /// </summary>
        private static readonly TextInfo currentTextInfo = new CultureInfo("fr-FR", false).TextInfo;

        public static DateTime StartOfDay(this DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0, 0);
        }

        public static DateTime EndOfDay(this DateTime dt)
        {
            // The last representable millisecond of the day. A value at 23:59:59.9995 is later
            // than this, so IsBetween(start, EndOfDay()) excludes it.
            return new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59, 999);
        }

        public static DateTime StartOfMonth(this DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, 1, 0, 0, 0, 0);
        }

        public static DateTime EndOfMonth(this DateTime dt)
        {
            // Going through the next month's first day handles every month length. Feb 2024 gives
            // 2024-02-29 23:59:59.999.
            return StartOfMonth(dt).AddMonths(1).AddMilliseconds(-1);
        }

        public static DateTime StartOfYear(this DateTime dt)
        {
            return new DateTime(dt.Year, 1, 1, 0, 0, 0, 0);
        }

        public static DateTime EndOfYear(this DateTime dt)
        {
            return new DateTime(dt.Year, 12, 31, 23, 59, 59, 999);
        }

        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
        {
            // The + 7 keeps the result non-negative, because C# % keeps the sign of the dividend.
            // Sunday (0) with a Monday (1) start gives (7 - 1) % 7 = 6 days back.
            int diff = (7 + (dt.DayOfWeek - startOfWeek)) % 7;
            return dt.AddDays(-1 * diff).StartOfDay();
        }

        public static DateTime EndOfWeek(this DateTime dt, DayOfWeek startOfWeek)
        {
            return dt.StartOfWeek(startOfWeek).AddDays(6).EndOfDay();
        }

        public static DateTime TruncateToMillisecond(this DateTime dt)
        {
            // Drops ticks finer than a millisecond. Like the other builders here that use this
            // constructor, the result has Kind Unspecified.
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
        }

        public static bool IsWeekDay(this DateTime dt)
        {
            return dt.DayOfWeek != DayOfWeek.Saturday && dt.DayOfWeek != DayOfWeek.Sunday;
        }

        public static bool IsWeekend(this DateTime dt)
        {
            return dt.DayOfWeek == DayOfWeek.Saturday || dt.DayOfWeek == DayOfWeek.Sunday;
        }

        public static bool IsBefore(this DateTime dt, DateTime other)
        {
            return dt.CompareTo(other) < 0;
        }

        public static bool IsAfter(this DateTime dt, DateTime other)
        {
            return dt.CompareTo(other) > 0;
        }

        public static bool IsBetween(this DateTime dt, DateTime start, DateTime end)
        {
            // Inclusive at both ends.
            return dt.CompareTo(start) >= 0 && dt.CompareTo(end) <= 0;
        }

        public static bool IsSameYear(this DateTime dt, DateTime other)
        {
            return dt.Year == other.Year;
        }

        public static bool IsSameMonth(this DateTime dt, DateTime other)
        {
            return dt.IsSameYear(other) && dt.Month == other.Month;
        }

        public static bool IsSameWeek(this DateTime dt, DateTime other, DayOfWeek startOfWeek = DayOfWeek.Monday)
        {
            DateTime thisWeekStart = dt.StartOfWeek(startOfWeek);
            DateTime otherWeekStart = other.StartOfWeek(startOfWeek);
            // Comparing the week starts works across a year boundary, such as 2024-12-31 and
            // 2025-01-02.
            return thisWeekStart == otherWeekStart;
        }

        public static bool IsSameDate(this DateTime dt, DateTime other)
        {
            return dt.Date == other.Date;
        }

        public static int GetIso8601WeekOfYear(this DateTime dt)
        {
            // Calendar.GetWeekOfYear differs from ISO 8601 near year ends. Shifting Monday to
            // Wednesday forward three days lands on the same week's Thursday, which fixes the ISO
            // week. Monday 2024-12-30 becomes 2025-01-02, so the result is week 1.
            DayOfWeek day = CultureInfo.CurrentCulture.Calendar.GetDayOfWeek(dt);
            if (day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday)
            {
                dt = dt.AddDays(3);
            }
            return CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(dt, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

        public static int Age(this DateTime dt)
        {
            return dt.Age(DateTime.Now);
        }

        public static int Age(this DateTime dt, DateTime referenceDate)
        {
            // A reference date equal to the birth date is allowed and gives 0.
            if (referenceDate.IsBefore(dt))
            {
                throw new ArgumentException("La date de référence doit être postérieure ou égale à la date de naissance.", nameof(referenceDate));
            }

            int age = referenceDate.Year - dt.Year;

            // Subtracts one if this year's anniversary is still ahead. Born 2000-06-15 with
            // reference 2024-06-14 gives 24 - 1 = 23. Someone born on 29 Feb gains the year on 28
            // Feb in non-leap years, because AddYears clamps.
            if (referenceDate.Date.IsBefore(dt.Date.AddYears(age)))
            {
                age--;
            }
            return age;
        }

        /// <summary>
        /// Calcule la date d'échéance basée sur une date de début et un nombre de jours de délai.
        /// Si aucun délai n'est fourni, la méthode ajoute un mois à la date de début.
        /// </summary>
        /// <param name="begin">La date de début de référence.</param>
        /// <param name="delayInDays">Le nombre de jours de délai nécessaire pour atteindre la date d'échéance à la suite de la date de début (interprété en mois si multiple de 30).</param>
        /// <param name="endOfMonth">Indicateur pour déterminer si la date d'échéance doit être fixée à la fin du mois.</param>
        /// <returns>La date d'échéance calculée, ou null si la date de début est nulle.</returns>
        public static DateTime? GetDueDate(this DateTime? begin, int? delayInDays, bool? endOfMonth)
        {
            if (!begin.HasValue)
            {
                return null;
            }

            var dueDate = begin.Value;

            if (delayInDays.HasValue)
            {
                int delay = delayInDays.Value;
                // Only positive multiples of 30 count as months: 60 becomes 2 months. With
                // AddMonths, 2024-01-31 plus 30 gives 2024-02-29. Zero or a negative delay is
                // applied as days.
                if (delay > 0 && delay % 30 == 0)
                {
                    int months = delay / 30;
                    dueDate = dueDate.AddMonths(months);
                }
                else
                {
                    dueDate = dueDate.AddDays(delay);
                }
            }
            else
            {
                // A null delay means one month.
                dueDate = dueDate.AddMonths(1);
            }

            // A null endOfMonth behaves like false.
            if (endOfMonth == true)
            {
                dueDate = dueDate.EndOfMonth();
            }

            return dueDate;
        }

        /// <summary>
        /// Calcule la date d'échéance basée sur une date de début, un nombre de jours de délai, une indication d'échéance en fin de mois (optionnelle),
        /// et un jour exact facultatif dans le mois (onExactDay).
        /// Si un jour exact est fourni, la day du mois de l'échéance est remplacée par ce jour,
        /// tout en gérant les cas de mois plus courts (ex: 30 avril au lieu de 31).
        /// </summary>
        /// <param name="begin">La date de début de référence.</param>
        /// <param name="delayInDays">Le nombre de jours de délai nécessaire pour atteindre la date d'échéance à la suite de la date de début.</param>
        /// <param name="endOfMonth">Indicateur pour déterminer si la date d'échéance doit être fixée à la fin du mois (optionnel).</param>
        /// <param name="onExactDay">Jour exact du mois à retourner (1-31, optionnel)</param>
        /// <returns>La date d'échéance calculée, ou null si la date de début est nulle.</returns>
        public static DateTime? GetDueDate(this DateTime? begin, int? delayInDays, bool? endOfMonth, int? onExactDay)
        {
            if (!begin.HasValue)
                return null;

            DateTime? baseDate = begin.GetDueDate(delayInDays, endOfMonth);
            var workingDate = baseDate ?? begin.Value;

            // onExactDay values of zero or less, or null, leave the date from the first overload
            // untouched.
            if (onExactDay.HasValue && onExactDay.Value > 0)
            {
                int day = onExactDay.Value;
                int daysInMonth = DateTime.DaysInMonth(workingDate.Year, workingDate.Month);
                // Clamps to the month's length, so 31 in April becomes 30.
                if (day > daysInMonth)
                    day = daysInMonth;
                // This constructor resets the time to midnight. The 23:59:59.999 set by endOfMonth
                // is therefore lost when an exact day is given.
                workingDate = new DateTime(workingDate.Year, workingDate.Month, day);
            }

            return workingDate;
        }

        /// <summary>
        /// Builds a new list on every access.
        /// </summary>
        public static IReadOnlyList<Tuple<string, int>> MonthsList
        {
            get
            {
                // MonthNames has 13 entries, and the 13th is empty in 12-month calendars. The
                // filter runs before Select, so the numbers stay 1 to 12.
                return DateTimeFormatInfo.CurrentInfo.MonthNames
                    .Where(o => !string.IsNullOrEmpty(o))
                    .Select((item, index) => new Tuple<string, int>(currentTextInfo.ToTitleCase(item), index + 1))
                    .ToList();
            }
        }
    }
}
