/*
 * Holds independent string helpers: index-range trimming, filtering out non-hex characters and
 * accents, filling a numbering pattern with a padded counter and date parts, wrapping plain text
 * in RTF, random strings, initials, and email, SIRET and intra-community VAT helpers. The helpers
 * share no state. Numbering_FormatSample forwards to Numbering_FormatNumber with a counter of
 * zero, RemoveNonHexaChars relies on IsHexChar, and GetInitiales filters its inputs before
 * GetInitialesCore builds the letters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using static Fenvanex.Framework.Net.Core.Model.Enums;


namespace Fenvanex.Framework.Net.Core.Extensions
{
    public static class StringExtensions
    {
        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            // A null or empty source yields false before IndexOf is reached; an empty toCheck on a
            // non-empty source matches at index 0 and gives true.
            return string.IsNullOrEmpty(source) ? false : source.IndexOf(toCheck, comp) >= 0;
        }

        public static string? RemoveLastCharacter(this string instr)
        {
            // The range operators go through Substring, so an empty string here, or a count larger
            // than the length in the methods below, throws ArgumentOutOfRangeException.
            return instr[..^1];
        }

        public static string? RemoveLast(this string instr, int number)
        {
            return instr[..^number];
        }

        public static string? RemoveFirstCharacter(this string instr)
        {
            return instr[1..];
        }

        public static string? RemoveFirst(this string instr, int number)
        {
            return instr[number..];
        }

        public static string RemoveNonHexaChars(this string? instr)
        {
            if (instr == null)
            {
                instr = string.Empty;
            }

            // Each non-hex character is collected first, then every occurrence is removed by
            // Replace, so a repeated character is simply replaced again with no effect; a null
            // input ends as an empty string.
            List<char> nonHexaChars = [];
            for (int i = 0; i < instr.Length; i++)
            {
                char c = instr[i];

                if (!c.IsHexChar())
                {
                    nonHexaChars.Add(c);
                }
            }

            foreach (char nonHexaChar in nonHexaChars)
            {
                instr = instr.Replace(nonHexaChar.ToString(), string.Empty);
            }

            return instr.Trim();
        }

        private static bool IsHexChar(this char inchar)
        {
            // Only ASCII 0-9, a-f and A-F count as hex, so full-width digits or other Unicode
            // digits are removed too.
            return inchar >= '0' && inchar <= '9' || inchar >= 'a' && inchar <= 'f' || inchar >= 'A' && inchar <= 'F';
        }

        public static string SplitInSpacedAlphanumericTrunks(this string source)
        {
            string result = string.Empty;

            if (!string.IsNullOrWhiteSpace(source))
            {
                // Split with no arguments breaks on every whitespace character, and consecutive
                // separators produce empty elements, which the check below skips.
                IEnumerable<string> elements = source.Split();
                foreach (string element in elements)
                {
                    if (!string.IsNullOrWhiteSpace(element))
                    {
                        // Characters that are neither word characters nor '*' become spaces, then
                        // underscores and asterisks become spaces as well; for example "foo_bar"
                        // becomes "foo bar".
                        string splittedElement = Regex.Replace(element, @"[^\w*]", " ").Replace('_', ' ').Replace('*', ' ').Trim();
                        // Only elements that changed are kept, so a plain word like "baz" is
                        // dropped, and each kept piece is prefixed by a space, so a non-empty
                        // result starts with one.
                        if (!element.Equals(splittedElement))
                        {
                            result = $"{result} {splittedElement}";
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Removes all diacritical marks (accents) from a string, returning an unaccented version.
        ///
        /// Example: "éàçüòù" → "eacuou"
        /// </summary>
        /// <param name="text">The input string containing accented characters.</param>
        /// <param name="toLowerInvariant">
        /// If true (default), the resulting string is converted to lowercase using invariant culture.
        /// </param>
        /// <returns>
        /// A string where diacritical marks have been removed from all characters.
        /// </returns>
        /// <remarks>
        /// The process works as follows:
        /// <list type="number">
        /// <item>Normalizes the string into form D (decomposed).</item>
        /// <item>Removes characters classified as <see cref="UnicodeCategory.NonSpacingMark"/>.</item>
        /// <item>Normalizes back to form C (composed).</item>
        /// <item>Optionally converts to lowercase.</item>
        /// </list>
        /// This method is useful for search and filtering scenarios where accent sensitivity should be disabled.
        /// </remarks>
        public static string RemoveDiacritics(this string text, bool toLowerInvariant = true)
        {
            // Whitespace-only text also returns an empty string, so surrounding spaces are not
            // preserved.
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            // Décompose chaque caractère en sa lettre de base + accent séparé
            string normalized = text.Normalize(NormalizationForm.FormD);
            StringBuilder builder = new();

            foreach (char c in normalized)
            {
                UnicodeCategory category = CharUnicodeInfo.GetUnicodeCategory(c);
                // Exclut les marques diacritiques pour créer une version sans accent
                if (category != UnicodeCategory.NonSpacingMark)
                {
                    builder.Append(c);
                }
            }

            // Recompose en forme canonique et convertit éventuellement en minuscules
            string? result = builder.ToString().Normalize(NormalizationForm.FormC);
            return toLowerInvariant ? result.ToLowerInvariant() : result;
        }

        public static string Numbering_FormatSample(this string numberFormat, CounterInitialisationMode counterInitialisationMode, DateTime sampleDate, int? fiscalYearStartMonth)
        {
            // A counter of zero shows how the pattern will look, for example "[N4]" renders as
            // "0000".
            int counterValue = 0;
            return numberFormat.Numbering_FormatNumber(counterValue, counterInitialisationMode, sampleDate, fiscalYearStartMonth);
        }

        public static string Numbering_FormatNumber(this string numberFormat, int counterValue, CounterInitialisationMode? counterInitialisationMode, DateTime sendingDate, int? fiscalYearStartMonth)
        {
            if (string.IsNullOrWhiteSpace(numberFormat))
            {
                return string.Empty;
            }

            DateTime refDate = sendingDate;
            // Only the year of refDate is used later. Example: with fiscalYearStartMonth 7 and a
            // sending month of 3 in year Y, the July start of year Y is later than the sending
            // date, so it moves back to year Y-1. FiscalYearStart then gives year Y-1 and
            // FiscalYearEnd gives year Y. Without a start month, or in other modes, the sending
            // year is used.
            if (counterInitialisationMode == CounterInitialisationMode.FiscalYearStart || counterInitialisationMode == CounterInitialisationMode.FiscalYearEnd)
            {
                if (fiscalYearStartMonth != null)
                {
                    DateTime fiscalYearStart = new(sendingDate.Year, fiscalYearStartMonth.Value, 1);
                    if (fiscalYearStart > sendingDate)
                    {
                        fiscalYearStart = fiscalYearStart.AddYears(-1);
                    }

                    if (counterInitialisationMode == CounterInitialisationMode.FiscalYearStart)
                    {
                        refDate = new DateTime(fiscalYearStart.Year, 1, 1);
                    }
                    else if (counterInitialisationMode == CounterInitialisationMode.FiscalYearEnd)
                    {
                        refDate = new DateTime(fiscalYearStart.Year + 1, 1, 1);
                    }
                }
            }

            // The pattern must contain exactly one token "[N" plus one digit plus "]"; zero or
            // several such tokens make the method return null.
            Regex formatNumberRegex = new(@"\[{1}N{1}\d{1}\]{1}");
            System.Text.RegularExpressions.MatchCollection matchesFormatNumber = formatNumberRegex.Matches(numberFormat);
            if (matchesFormatNumber.Count != 1)
            {
                return null;
            }

            Regex formatNombreDigitsRegex = new(@"\d{1}");
            System.Text.RegularExpressions.MatchCollection? matchesFormatNumberDigits = formatNombreDigitsRegex.Matches(matchesFormatNumber[0].Groups[0].Value);
            if (matchesFormatNumberDigits.Count != 1)
            {
                return null;
            }

            if (!int.TryParse(matchesFormatNumberDigits[0].Groups[0].Value, out int digits))
            {
                return null;
            }
            // The digit is the zero-padding width, and only 3 to 9 are accepted, so "[N2]" returns
            // null.
            if (digits < 3 || digits > 9)
            {
                return null;
            }

            // For example, counter 42 with "[N5]" gives "00042". A counter wider than the width is
            // not truncated.
            string formattedNumber = counterValue.ToString("D" + digits.ToString());
            string? formattedNumberFull = formatNumberRegex.Replace(numberFormat, formattedNumber);

            Regex formatYear4Regex = new(@"\[{1}A{1}4{1}\]{1}");
            // "[A4]" and "[A2]" take the year of refDate, while "[M2]" below takes the month of
            // sendingDate, not of refDate.
            formattedNumberFull = formatYear4Regex.Replace(formattedNumberFull, $"{refDate:yyyy}");

            Regex formatYear2Regex = new(@"\[{1}A{1}2{1}\]{1}");
            formattedNumberFull = formatYear2Regex.Replace(formattedNumberFull, $"{refDate:yy}");

            Regex formatMonth2Regex = new(@"\[{1}M{1}2{1}\]{1}");
            formattedNumberFull = formatMonth2Regex.Replace(formattedNumberFull, $"{sendingDate:MM}");

            return formattedNumberFull;
        }



        public static string CreateRTFStringFromPlainText(string plainText)
        {
            // The text is wrapped only when RtfExtensions.HasContent reports false; otherwise it
            // is returned unchanged.
            if (!RtfExtensions.HasContent(plainText))
            {
                // Backslashes are escaped before braces; the reverse order would double the
                // backslashes just added before the braces.
                string plainTextSanitized = plainText.Replace(@"\", @"\\")
                   .Replace("{", @"\{")
                   .Replace("}", @"\}");

                return @"{\rtf1\ansi\ansicpg1252\uc1\htmautsp\deff2{\fonttbl{\f0\fcharset0 Times New Roman;}{\f2\fcharset0 Segoe UI;}}{\colortbl\red0\green0\blue0;\red255\green255\blue255;}\loch\hich\dbch\pard\plain\ltrpar\itap0{\lang1033\fs12\f2\cf0 \cf0\ql{\f2 {\lang1036\ltrch " + plainTextSanitized + @"}\li0\ri0\sa0\sb0\fi0\qc\par}}}";
            }
            return plainText;
        }

        public static string GenerateRandomString(int length)
        {
            // A "N" GUID string has 32 characters, so longer lengths are capped at 32; negative
            // lengths throw.
            if (length > 32)
            {
                length = 32;
            }

            Guid id = Guid.NewGuid();
            // The "N" format yields only lowercase hexadecimal digits, so the result never
            // contains other letters.
            string result = id.ToString("N").Substring(0, length);
            return result;
        }

        internal static string GetInitiales(string? firstName, string? lastName)
        {
            List<string> users = [];
            if (!string.IsNullOrWhiteSpace(firstName)) users.Add(firstName);
            if (!string.IsNullOrWhiteSpace(lastName)) users.Add(lastName);
            // When both names are blank, the result is empty rather than going through the join
            // and split.
            if (!users.Any()) return string.Empty;

            return GetInitialesCore(users.ToArray());
        }

        private static string GetInitialesCore(params string[] user)
        {
            // The names are joined with spaces, then split on spaces and hyphens, so each part of
            // a compound name gives a letter: "Ab-Cd" and "Ef" give "ACE".
            var name = string.Join(' ', user).Split(' ').SelectMany(s => s.Split('-')).ToArray();
            var initials = name.Select(s => s.FirstOrDefault());
            string? res = new string(initials.ToArray());
            return res.ToUpper();
        }

        public static string FirstCharToUpperAsSpan(this string input)
        {
            if (string.IsNullOrEmpty(input)) return string.Empty;

            // Only the first character is upper-cased with invariant culture into a one-character
            // stack buffer; the rest is appended as it is.
            Span<char> buffer = stackalloc char[1];
            input.AsSpan(0, 1).ToUpperInvariant(buffer);
            return $"{buffer}{input.AsSpan(1)}";
        }

        public static bool IsValidEmail(this string email)
        {
            if (string.IsNullOrEmpty(email))
                return false;

            EmailAddressAttribute emailRegex = new ();
            // Validation is delegated entirely to EmailAddressAttribute.IsValid; only null or
            // empty input is rejected here.
            return emailRegex.IsValid(email);
        }

        public static string TrimStringEnd(this string? source, string value)
        {
            bool didIt = source.EndsWith(value);
            // A single trailing occurrence is removed, cut from its last index: "a.txt.txt" with
            // ".txt" gives "a.txt".
            string result = didIt ? source.Remove(source.LastIndexOf(value)) : source;
            return result;
        }

        /// <summary>
        /// Valide un numéro SIRET en respectant la norme.
        /// SIRET: 14 caractères
        /// </summary>
        public static bool IsValidSiret(this string siret)
        {
            // Vérifier que l'entrée n'est pas vide
            if (string.IsNullOrWhiteSpace(siret))
                return false;

            // Supprimer les espaces
            siret = siret.Replace(" ", "");

            // Vérifier la longueur (SIRET: 14 chiffres)
            if (siret.Length != 14 || !siret.All(char.IsDigit))
                return false;

            // Algorithme de Luhn pour la validation
            int sum = 0;
            for (int i = 0; i < 14; i++)
            {
                // Digits at even indexes (0, 2, …, 12) are doubled and results above 9 lose 9, so
                // a 7 at index 0 counts as 14 − 9 = 5; the total must be a multiple of 10.
                int digit = (siret[i] - '0') * (i % 2 == 0 ? 2 : 1);
                if (digit > 9)
                    digit -= 9;
                sum += digit;
            }
            return sum % 10 == 0;
        }

        /// <summary>
        /// Etend le SIREN pour former le numéro de TVA intracommunautaire.
        /// </summary>
        public static string CalculateTvaIntra(this string siren)
        {
            if (string.IsNullOrEmpty(siren) || siren.Length != 9)
                return string.Empty;
            
            // Nine characters are required but not checked as digits, so long.Parse throws a
            // FormatException on other characters.
            long sirenNumeric = long.Parse(siren);
            // Example: if the SIREN modulo 97 is 10, the key is (12 + 30) % 97 = 42, giving "FR42"
            // followed by the SIREN; D2 pads keys below 10, such as "05".
            long cleSiren = (12 + 3 * (sirenNumeric % 97)) % 97;
            
            return $"FR{cleSiren:D2}{siren}";
        }
    }
}
