// Stand-in for the RtfSharp library (not served on NuGet here): a small RTF lexer and parser
// with only the members that Fenvanex.Framework.Net.Core.Extensions.RtfExtensions calls.
using System.Text;
using RtfSharp.Lexer;
using RtfSharp.Models;

namespace RtfSharp.Models
{
    /// <summary>A node of the parsed document.</summary>
    public interface IRtfNode { }

    /// <summary>A run of visible text.</summary>
    public class RtfChunk : IRtfNode
    {
        public string Text { get; set; }
    }

    /// <summary>A paragraph or line break (\par, \line).</summary>
    public class RtfEndOfLineChunk : IRtfNode { }
}

namespace RtfSharp.Lexer
{
    public enum RtfTokenKind { GroupStart, GroupEnd, ControlWord, ControlSymbol, Text }

    public class RtfToken
    {
        public RtfTokenKind Kind { get; set; }
        public string Value { get; set; }
        public int? Parameter { get; set; }
    }

    /// <summary>Splits RTF text into groups, control words, control symbols and text.</summary>
    public static class RtfLexer
    {
        public static List<RtfToken> Process(string rtf)
        {
            var tokens = new List<RtfToken>();
            var text = new StringBuilder();
            void Flush()
            {
                if (text.Length == 0) return;
                tokens.Add(new RtfToken { Kind = RtfTokenKind.Text, Value = text.ToString() });
                text.Clear();
            }
            for (int i = 0; i < rtf.Length; i++)
            {
                char c = rtf[i];
                if (c == '{' || c == '}')
                {
                    Flush();
                    tokens.Add(new RtfToken { Kind = c == '{' ? RtfTokenKind.GroupStart : RtfTokenKind.GroupEnd });
                }
                else if (c == '\\' && i + 1 < rtf.Length)
                {
                    Flush();
                    char n = rtf[++i];
                    if (char.IsLetter(n))
                    {
                        int start = i;
                        while (i < rtf.Length && char.IsLetter(rtf[i])) i++;
                        var word = rtf[start..i];
                        int pStart = i;
                        if (i < rtf.Length && rtf[i] == '-') i++;
                        while (i < rtf.Length && char.IsDigit(rtf[i])) i++;
                        int? param = i > pStart && int.TryParse(rtf[pStart..i], out var p) ? p : null;
                        if (i < rtf.Length && rtf[i] != ' ') i--; // the space after a control word is its delimiter
                        tokens.Add(new RtfToken { Kind = RtfTokenKind.ControlWord, Value = word, Parameter = param });
                    }
                    else if (n == '\'' && i + 2 < rtf.Length)
                    {
                        tokens.Add(new RtfToken { Kind = RtfTokenKind.ControlSymbol, Value = "'", Parameter = Convert.ToInt32(rtf.Substring(i + 1, 2), 16) });
                        i += 2;
                    }
                    else
                        tokens.Add(new RtfToken { Kind = RtfTokenKind.ControlSymbol, Value = n.ToString() });
                }
                else if (c != '\r' && c != '\n')
                    text.Append(c);
            }
            Flush();
            return tokens;
        }
    }
}

namespace RtfSharp
{
    /// <summary>Turns the lexer's tokens into text and end-of-line nodes, skipping destinations.</summary>
    public static class RtfParser
    {
        private static readonly HashSet<string> Destinations = new(StringComparer.OrdinalIgnoreCase)
        {
            "fonttbl", "colortbl", "stylesheet", "info", "pict", "header", "footer", "listtable",
            "listoverridetable", "themedata", "datastore", "xmlopen", "generator", "latentstyles"
        };

        public static List<IRtfNode> Parse(List<RtfToken> tokens)
        {
            var nodes = new List<IRtfNode>();
            var skip = new Stack<bool>();
            bool skipping = false, groupStart = false;
            int uc = 1, pendingSkip = 0;
            var text = new StringBuilder();
            void Flush()
            {
                if (text.Length == 0) return;
                nodes.Add(new RtfChunk { Text = text.ToString() });
                text.Clear();
            }
            void Add(string s)
            {
                if (skipping) return;
                if (pendingSkip > 0) { int n = Math.Min(pendingSkip, s.Length); pendingSkip -= n; s = s[n..]; }
                text.Append(s);
            }
            foreach (var t in tokens)
            {
                bool first = groupStart;
                groupStart = false;
                switch (t.Kind)
                {
                    case RtfTokenKind.GroupStart:
                        skip.Push(skipping);
                        groupStart = true;
                        break;
                    case RtfTokenKind.GroupEnd:
                        skipping = skip.Count > 0 && skip.Pop();
                        break;
                    case RtfTokenKind.ControlSymbol when t.Value == "*" && first:
                        Flush();
                        skipping = true;
                        break;
                    case RtfTokenKind.ControlSymbol when t.Value == "'":
                        if (pendingSkip > 0) { pendingSkip--; break; }
                        if (!skipping) text.Append(Encoding.Latin1.GetString(new[] { (byte)t.Parameter.Value }));
                        break;
                    case RtfTokenKind.ControlSymbol:
                        if (t.Value is "\\" or "{" or "}") Add(t.Value);
                        else if (t.Value == "~") Add("\u00A0");
                        break;
                    case RtfTokenKind.ControlWord:
                        if (first && Destinations.Contains(t.Value)) { Flush(); skipping = true; }
                        else if (skipping) break;
                        else if (t.Value is "par" or "line") { Flush(); nodes.Add(new RtfEndOfLineChunk()); }
                        else if (t.Value == "tab") Add("\t");
                        else if (t.Value == "uc") uc = t.Parameter ?? 1;
                        else if (t.Value == "u" && t.Parameter.HasValue)
                        {
                            text.Append((char)(t.Parameter.Value < 0 ? t.Parameter.Value + 65536 : t.Parameter.Value));
                            pendingSkip = uc;
                        }
                        break;
                    case RtfTokenKind.Text:
                        Add(t.Value);
                        break;
                }
            }
            Flush();
            return nodes;
        }
    }
}
