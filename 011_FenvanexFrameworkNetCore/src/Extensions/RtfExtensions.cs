/*
 * Detects RTF text, tests whether it holds visible text, extracts that text, and turns plain text
 * back into a minimal RTF document. Extraction has two paths: a hand-written character scanner
 * (ToPlainTextCustom) and the RtfSharp lexer and parser. ToPlainText uses the scanner's result and
 * falls back to RtfSharp only when that result is blank. HasContent checks in the other order:
 * RtfSharp first, then the scanner. The static constructor registers the code-page encoding
 * provider so that code pages such as 1252 can be resolved; GetSafeEncoding falls back to Latin1
 * when a code page cannot be loaded.
 */
using RtfSharp;
using RtfSharp.Lexer;
using RtfSharp.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Fenvanex.Framework.Net.Core.Extensions
{
    /// <summary>
    /// Extensions pour la manipulation du contenu RTF.
    /// Fournit des méthodes pour détecter si un texte est au format RTF,
    /// vérifier s’il contient du contenu textuel réel et extraire ce texte brut.
    /// </summary>
    public static class RtfExtensions
    {
        /// <summary>
        /// The scanner skips the rest of any group that opens with one of these destination words,
        /// so font names, colors, styles, document info, list definitions, theme or data blocks,
        /// bullet text and picture data never reach the output. The lookup ignores case.
        /// </summary>
        private static readonly HashSet<string> IgnoredDestinations = new(StringComparer.OrdinalIgnoreCase)
        {
            "fonttbl", "colortbl", "stylesheet", "info", "listtable", "listoverridetable",
            "themedata", "datastore", "xmlopen", "pntxtb", "pntxta", "pict"
        };

        static RtfExtensions()
        {
            // A failed registration is swallowed on purpose; any code page that then cannot be
            // loaded falls back to Latin1 through GetSafeEncoding.
            try { Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); } catch { }
        }

        private static Encoding GetSafeEncoding(int codepage)
        {
            // Unknown or unsupported code pages, including 0 and negative values, fall back to
            // Latin1 instead of throwing.
            try { return Encoding.GetEncoding(codepage); }
            catch { return Encoding.Latin1; }
        }

        /// <summary>
        /// Indique si la chaîne fournie est au format RTF.
        /// </summary>
        public static bool IsRtf(this string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return false;

            // Leading whitespace is allowed and case is ignored, so "  {\RTF1..." counts as RTF.
            // Text that only contains "{\rtf" further in does not.
            return text.TrimStart().StartsWith(@"{\rtf", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Vérifie si le contenu RTF contient du texte visible après retrait des commandes RTF.
        /// </summary>
        public static bool HasContent(string rtfText)
        {
            if (string.IsNullOrWhiteSpace(rtfText))
                return false;

            // The operands short-circuit: the custom scanner runs only when RtfSharp finds no
            // non-blank text chunk, including when RtfSharp fails to parse.
            return HasContentWithRtfSharp(rtfText) || HasContentCustom(rtfText);
        }

        /// <summary>
        /// Extrait le texte brut du contenu RTF en supprimant toutes les commandes RTF.
        /// </summary>
        public static string ToPlainText(this string rtfText)
        {
            if (string.IsNullOrWhiteSpace(rtfText))
                return string.Empty;

            // The scanner's result wins whenever it has any non-whitespace character. RtfSharp is
            // only consulted for input the scanner turns into an empty or blank string, for
            // example text without "\rtf".
            string customResult = ToPlainTextCustom(rtfText);
            return !string.IsNullOrWhiteSpace(customResult)
                ? customResult
                : ToPlainTextWithRtfSharp(rtfText);
        }

        // =============================================================================
        // MÉTHODES IMPLÉMENTÉES AVEC LA LIBRAIRIE RtfSharp
        // =============================================================================

        /// <inheritdoc cref="HasContent(string)"/>
        public static bool HasContentWithRtfSharp(string rtfText)
        {
            if (string.IsNullOrWhiteSpace(rtfText))
                return false;

            List<IRtfNode> nodes = new();
            try
            {
                var chunks = RtfLexer.Process(rtfText);
                nodes = RtfParser.Parse(chunks);
            }
            catch
            {
                // En cas d'erreur, nous conservons la liste vide pour retourner false.
            }

            // A lexer or parser exception leaves the list empty, so the result is false. Otherwise
            // the result is true as soon as one parsed text chunk has a non-whitespace character.
            return nodes.Any(n => n is RtfChunk chunk && chunk.HasContent());
        }

        private static bool HasContent(this RtfChunk chunk)
            => chunk != null && !string.IsNullOrWhiteSpace(chunk.Text);

        private static List<IRtfNode> GetNodes(string rtfText)
        {
            try
            {
                var chunks = RtfLexer.Process(rtfText);
                // A null parse result is turned into an empty list, so callers can iterate without
                // checking.
                return RtfParser.Parse(chunks) ?? new List<IRtfNode>();
            }
            catch
            {
                return new List<IRtfNode>();
            }
        }

        /// <summary>
        /// Supprime toutes les commandes RTF et retourne uniquement le texte brut visible.
        /// </summary>
        public static string ToPlainTextWithRtfSharp(this string rtfText)
        {
            if (string.IsNullOrWhiteSpace(rtfText))
                return string.Empty;

            var nodes = GetNodes(rtfText);
            var sb = new StringBuilder();

            foreach (var node in nodes)
            {
                // Only text chunks and end-of-line chunks add output. Every other node kind is
                // dropped, so no formatting survives.
                if (node is RtfChunk chunk && !string.IsNullOrEmpty(chunk.Text))
                {
                    sb.Append(chunk.Text);
                }
                else if (node is RtfEndOfLineChunk)
                {
                    sb.AppendLine();
                }
            }

            return sb.ToString();
        }

        // =============================================================================
        // ✅ MÉTHODES IMPLÉMENTÉES AVEC L'ALGORITHME MAISON
        // =============================================================================

        /// <inheritdoc cref="HasContent(string)"/>
        public static bool HasContentCustom(string rtfText)
        {
            // Unlike ToPlainTextCustom, this check requires "{\rtf" at the start of the text after
            // whitespace.
            if (string.IsNullOrWhiteSpace(rtfText) || !IsRtf(rtfText))
                return false;

            return !string.IsNullOrWhiteSpace(ToPlainTextCustom(rtfText));
        }

        /// <summary>
        /// Extrait le texte brut et formate de manière lisible en utilisant un algorithme manuel optimisé.
        /// </summary>
        public static string ToPlainTextCustom(this string rtfText)
        {
            if (string.IsNullOrWhiteSpace(rtfText))
                return string.Empty;

            // The scanner only asks for "\rtf" somewhere in the text, which is looser than IsRtf.
            if (rtfText.IndexOf("\\rtf", StringComparison.OrdinalIgnoreCase) < 0)
                return string.Empty;

            var sb = new StringBuilder();
            // The stack holds the ignored flag of each enclosing group. Pushing on '{' and popping
            // on '}' restores the outer state once a skipped group closes.
            var groupStack = new Stack<bool>();

            bool currentGroupIgnored = false;
            // Code page 1252 is the default until a \ansicpg word changes it. \'hh bytes are
            // decoded with whichever encoding is current.
            var currentEncoding = GetSafeEncoding(1252);
            int charFallback = 1;

            int length = rtfText.Length;
            int index = 0;

            while (index < length)
            {
                char c = rtfText[index];

                if (c == '{')
                {
                    // The new group inherits the outer flag, so a group nested inside a skipped
                    // group stays skipped.
                    groupStack.Push(currentGroupIgnored);
                    index++;

                    // This only peeks past whitespace; index is not moved. A group starting with
                    // "\*" is skipped entirely.
                    int lookAhead = index;
                    while (lookAhead < length && char.IsWhiteSpace(rtfText[lookAhead]))
                        lookAhead++;

                    if (lookAhead + 1 < length && rtfText[lookAhead] == '\\' && rtfText[lookAhead + 1] == '*')
                        currentGroupIgnored = true;
                }
                else if (c == '}')
                {
                    // An unmatched '}' is ignored instead of emptying the stack.
                    if (groupStack.Count > 0)
                        currentGroupIgnored = groupStack.Pop();
                    index++;
                }
                else if (c == '\\')
                {
                    index++;
                    if (index >= length)
                        break;

                    char next = rtfText[index];

                    // Escaped backslash and braces are literal text, not structure.
                    if (next == '\\' || next == '{' || next == '}')
                    {
                        if (!currentGroupIgnored)
                            sb.Append(next);
                        index++;
                        continue;
                    }

                    if (next == '\'')
                    {
                        index++;
                        // For example, \'e9 reads the two hex digits as one byte and decodes it
                        // with the current code page. If the digits are missing or not hex, index
                        // stays after the quote and those characters are read as ordinary text.
                        if (index + 1 < length && byte.TryParse(rtfText.Substring(index, 2), NumberStyles.HexNumber, null, out byte b))
                        {
                            if (!currentGroupIgnored)
                                sb.Append(currentEncoding.GetString(new[] { b }));
                            index += 2;
                        }
                    }
                    else if (next == '~')
                    {
                        if (!currentGroupIgnored)
                            sb.Append('\u00A0');
                        index++;
                    }
                    else if (next == '_')
                    {
                        if (!currentGroupIgnored)
                            sb.Append('-');
                        index++;
                    }
                    else if (char.IsLetter(next))
                    {
                        // A control word is a run of letters, optionally followed by a signed
                        // integer parameter. For example, "\fs20" gives control "fs" and param 20.
                        int startWord = index;
                        while (index < length && char.IsLetter(rtfText[index]))
                            index++;

                        string control = rtfText.Substring(startWord, index - startWord);

                        int startParam = index;
                        if (index < length && (rtfText[index] == '-' || char.IsDigit(rtfText[index])))
                        {
                            index++;
                            while (index < length && char.IsDigit(rtfText[index]))
                                index++;
                        }

                        string paramStr = index > startParam ? rtfText.Substring(startParam, index - startParam) : string.Empty;
                        // A failed parse, such as a lone "-" or an overflowing number, leaves
                        // param at 0.
                        int.TryParse(paramStr, out int param);

                        // One space after a control word is its delimiter and is consumed. Any
                        // further spaces are text.
                        if (index < length && rtfText[index] == ' ')
                            index++;

                        if (IgnoredDestinations.Contains(control))
                        {
                            // This marks the current group as skipped until its closing brace pops
                            // the earlier state.
                            currentGroupIgnored = true;
                        }
                        else if (control == "ansicpg" && param > 0)
                        {
                            currentEncoding = GetSafeEncoding(param);
                        }
                        else if (control == "par" || control == "line")
                        {
                            if (!currentGroupIgnored)
                                sb.AppendLine();
                        }
                        else if (control == "tab")
                        {
                            if (!currentGroupIgnored)
                                sb.Append('\t');
                        }
                        else if (control == "u" && paramStr.Length > 0)
                        {
                            if (!currentGroupIgnored)
                            {
                                char unicodeChar = (char)(param < 0 ? param + 65536 : param);
                                sb.Append(unicodeChar);
                            }

                            // Skips the fallback representation that follows the Unicode
                            // character. A "\'hh" fallback takes four characters, any other
                            // backslash pair takes two, and a plain character takes one.
                            for (int i = charFallback; i > 0 && index < length; i--)
                            {
                                if (rtfText[index] == '\\')
                                {
                                    if (index + 3 < length && rtfText[index + 1] == '\'')
                                        index += 4;
                                    else
                                        index += 2;
                                }
                                else
                                {
                                    index++;
                                }
                            }
                        }
                        else if (control == "uc")
                        {
                            charFallback = param;
                        }
                    }
                    else
                    {
                        // Any other control symbol, such as "\-" or "\|", is dropped by skipping
                        // its single character.
                        index++;
                    }
                }
                else if (c == '\r' || c == '\n')
                {
                    // Raw line breaks in RTF source are not content; visible line breaks come only
                    // from \par and \line.
                    index++;
                }
                else
                {
                    if (!currentGroupIgnored)
                        sb.Append(c);
                    index++;
                }
            }

            // Trimming removes leading and trailing breaks, so a document holding only \par words
            // yields an empty string.
            return sb.ToString().Trim();
        }

        public static string ToRtf(this string plainText)
        {
            // Empty or null input produces a document with the same header and one empty
            // paragraph.
            if (string.IsNullOrEmpty(plainText))
                return @"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fnil\fcharset0 Arial;}}\viewkind4\uc1\pard\f0\fs20\par}";

            var sb = new StringBuilder();
            // The trailing space ends the \fs20 control word so the first character of text is not
            // read as part of it.
            sb.Append(@"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fnil\fcharset0 Arial;}}\viewkind4\uc1\pard\f0\fs20 ");

            foreach (var c in plainText)
            {
                switch (c)
                {
                    // Carriage returns are dropped so that "\r\n" becomes a single \par.
                    case '\r':
                        continue;
                    case '\\':
                        sb.Append(@"\\");
                        continue;
                    case '{':
                        sb.Append(@"\{");
                        continue;
                    case '}':
                        sb.Append(@"\}");
                        continue;
                    case '\n':
                        sb.Append(@"\par ");
                        continue;
                    case '\t':
                        sb.Append(@"\tab ");
                        continue;
                }

                if (c <= 127)
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append(@"\u")
                        .Append((short)c)
                        .Append('?');
                }
            }

            sb.Append('}');
            return sb.ToString();
        }
    }
}
