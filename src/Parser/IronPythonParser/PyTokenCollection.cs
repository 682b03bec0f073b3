using System.Collections.Generic;
using System.Text;

namespace Editor.Parser.IronPythonParser {
    /// <summary>
    /// Tokens in input order; their texts joined give the input back.
    /// </summary>
    class PyTokenCollection : List<PyToken> {
        internal string GetOriginalText() {
            StringBuilder sb = new StringBuilder();
            foreach (PyToken token in this) {
                sb.Append(token.Text);
            }
            return sb.ToString();
        }

        internal int GetLength() {
            return GetOriginalText().Length;
        }

        /// <summary>
        /// The token covering the character index, or null outside the text.
        /// </summary>
        internal PyToken GetTokenAt(int index) {
            int offset;
            return GetTokenAt(index, out offset);
        }

        /// <summary>
        /// As GetTokenAt, with the index's offset inside the token (0 at its start).
        /// </summary>
        internal PyToken GetTokenAt(int index, out int offset) {
            int start = 0;
            foreach (PyToken token in this) {
                if (start <= index && index < start + token.Text.Length) {
                    offset = index - start;
                    return token;
                }
                start += token.Text.Length;
            }
            offset = 0;
            return null;
        }

        /// <summary>
        /// The leading tokens whose joined text is a start of text.
        /// </summary>
        internal PyTokenCollection GetSubTokens(string text) {
            PyTokenCollection result = new PyTokenCollection();
            int length = 0;
            foreach (PyToken token in this) {
                if (string.CompareOrdinal(text, length, token.Text, 0, token.Text.Length) != 0 || text.Length < length + token.Text.Length) {
                    break;
                }
                result.Add(token);
                length += token.Text.Length;
            }
            return result;
        }

        internal PyTokenCollection CreateWithoutWhiteSpace() {
            PyTokenCollection result = new PyTokenCollection();
            foreach (PyToken token in this) {
                if (token.Type != TokenType.whitespace && token.Type != TokenType.newline) {
                    result.Add(token);
                }
            }
            return result;
        }
    }
}
