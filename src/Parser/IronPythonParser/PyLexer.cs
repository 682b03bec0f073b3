/*
 * Splits Python text into tokens using one regex of named alternatives anchored with \G, so each
 * match starts exactly where the previous one ended. The last alternative takes any single
 * character, so the joined token texts give the input back. The name of the group that matched
 * selects the TokenType, so every group name must equal a TokenType member. Text that begins
 * inside an open triple-quoted string first has the part up to the closing quotes cut off as one
 * token.
 */
using System;
using System.Text.RegularExpressions;

namespace Editor.Parser.IronPythonParser {
    /// <summary>
    /// Splits Python text into tokens without losing a character, white space and comments
    /// included.
    /// </summary>
    class PyLexer {
        /// <summary>
        /// Every part is optional, so this matches no prefix, or forms such as u, r, ur, rb and fr.
        /// </summary>
        const string Prefix = "(?:[uUbBfF]?[rR]?|[rR][bBfF])";
        const string Exponent = "[eE][+-]?[0-9]+";
        /// <summary>
        /// Digits with an optional fraction, or a fraction alone: "1", "1.", "1.5", ".5".
        /// </summary>
        const string PointOrInteger = @"(?:[0-9]+(?:\.[0-9]*)?|\.[0-9]+)";

        // Alternatives are tried in order, so longer forms come before their own beginnings.
        static readonly Regex _tokenRegex = new Regex(@"\G(?:" + string.Join("|", new string[] {
            @"(?<newline>\r\n|\r|\n)",
            @"(?<whitespace>[ \t\f]+)",
            @"(?<comment>#[^\r\n]*)",
            "(?<longstring1>" + Prefix + @"'''(?s:\\.|[^\\])*?''')",
            "(?<longstring2>" + Prefix + @"""""""(?s:\\.|[^\\])*?"""""")",
            "(?<longstring3>" + Prefix + "'''(?s:.*))",
            "(?<longstring4>" + Prefix + @"""""""(?s:.*))",
            // A short string with no closing quote runs to the end of its line.
            "(?<shortstring1>" + Prefix + @"'(?:\\.|[^\\'\r\n])*'?)",
            "(?<shortstring2>" + Prefix + @"""(?:\\.|[^\\""\r\n])*""?)",
            "(?<hexinteger>0[xX][0-9a-fA-F]+[lL]?)",
            "(?<floatnumber3>" + PointOrInteger + "(?:" + Exponent + ")?[jJ])",
            "(?<floatnumber2>" + PointOrInteger + Exponent + ")",
            @"(?<floatnumber1>[0-9]+\.[0-9]*|\.[0-9]+)",
            "(?<octinteger>0[oO]?[0-7]+[lL]?)",
            "(?<integer>[0-9]+[lL]?)",
            @"(?<identifier>[^\W\d]\w*)",
            @"(?<dot>\.)",
            @"(?<parenOpen>\()",
            @"(?<parenClose>\))",
            @"(?<bracketOpen>\[)",
            @"(?<bracketClose>\])",
            @"(?<braceOpen>\{)",
            @"(?<braceClose>\})",
            @"(?<symbol>\*\*=?|//=?|<<=?|>>=?|<>|->|[-+*/%&|^=<>!]=?|[~,:;@`])",
            "(?<other>(?s:.))" }) + ")", RegexOptions.ExplicitCapture);

        /// <summary>
        /// Lazily reaches the first ''' or """, and group 1 records which quote closed the string.
        /// </summary>
        static readonly Regex _continueRegex = new Regex(@"^(?s:.*?)('''|"""""")");

        internal PyTokenCollection Lex(string text) {
            return Lex(text, false);
        }

        /// <summary>
        /// isTextContinue: the text starts inside a triple-quoted string left open before it.
        /// </summary>
        internal PyTokenCollection Lex(string text, bool isTextContinue) {
            PyTokenCollection tokens = new PyTokenCollection();
            int index = 0;
            // Empty text skips this block, so tokens[0] below is never read from an empty
            // collection.
            if (isTextContinue && text.Length != 0) {
                Match close = _continueRegex.Match(text);
                if (close.Success) {
                    // The closing quote chooses longstring5 or longstring6; with no closing quote,
                    // the whole text becomes one longstring3 token whatever quote opened it.
                    TokenType type = close.Groups[1].Value == "'''" ? TokenType.longstring5 : TokenType.longstring6;
                    tokens.Add(new PyToken(close.Value, type));
                }
                else {
                    tokens.Add(new PyToken(text, TokenType.longstring3));
                }
                index = tokens[0].Text.Length;
            }
            while (index < text.Length) {
                Match match = _tokenRegex.Match(text, index);
                // GetGroupNames lists "0", the whole match, which is skipped; ExplicitCapture
                // leaves only named groups, and the first one that succeeded names the token.
                foreach (string name in _tokenRegex.GetGroupNames()) {
                    if (name != "0" && match.Groups[name].Success) {
                        tokens.Add(new PyToken(match.Value, (TokenType)Enum.Parse(typeof(TokenType), name)));
                        break;
                    }
                }
                // Every alternative consumes at least one character and 'other' takes any
                // character, so each match is non-empty and the loop always advances.
                index += match.Length;
            }
            return tokens;
        }
    }
}
