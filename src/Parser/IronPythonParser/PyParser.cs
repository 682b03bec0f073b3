/*
 * Turns text into a PyExpression chain. White space and newline tokens are dropped, and the input
 * offset of each kept token is recorded. An atom is read first, then trailers are folded on one at
 * a time, each new node wrapping the previous one. Each node's text is cut from the input, from
 * the first token to the last one read, so inner spacing is kept. Any other start, a dot without a
 * name, an unmatched bracket or a stray token throws ParseErrorException. Parse resets every
 * field, so one instance can be used for successive calls.
 */
using System.Collections.Generic;

namespace Editor.Parser.IronPythonParser {
    /// <summary>
    /// Parses an atom followed by trailers (.name, a call, a subscription). The insides of
    /// brackets are only matched, not parsed, since the type of the result does not depend on them.
    /// </summary>
    class PyParser {
        string _text;
        PyTokenCollection _tokens;
        /// <summary>
        /// _starts[i] is the offset in _text of _tokens[i]; the two lists are kept in step so
        /// GetText can map tokens back to the input.
        /// </summary>
        List<int> _starts;
        /// <summary>
        /// The index of the next token to read.
        /// </summary>
        int _position;

        internal IPyExpression Parse(string text) {
            _text = text;
            _tokens = new PyTokenCollection();
            _starts = new List<int>();
            _position = 0;
            int start = 0;
            foreach (PyToken token in new PyLexer().Lex(text)) {
                if (token.Type != TokenType.whitespace && token.Type != TokenType.newline) {
                    _tokens.Add(token);
                    _starts.Add(start);
                }
                start += token.Text.Length;
            }

            // Empty or blank text throws here, because Next finds no token.
            PyToken first = Next();
            switch (first.Type) {
                case TokenType.parenOpen:
                case TokenType.bracketOpen:
                case TokenType.braceOpen:
                    // A bracketed atom is skipped whole: "(a+b).c" gives the Atom "(a+b)" and then
                    // a Member "c".
                    SkipGroup(first);
                    break;
                case TokenType.identifier:
                case TokenType.integer:
                case TokenType.hexinteger:
                case TokenType.octinteger:
                case TokenType.floatnumber1:
                case TokenType.floatnumber2:
                case TokenType.floatnumber3:
                case TokenType.shortstring1:
                case TokenType.shortstring2:
                case TokenType.longstring1:
                case TokenType.longstring2:
                    break;
                default:
                    throw new ParseErrorException("An expression cannot start with " + first.Text);
            }
            PyExpression expression = new PyExpression(ExpressionType.Atom, GetText(), null, null);

            while (_position < _tokens.Count) {
                PyToken token = Next();
                if (token.Type == TokenType.dot) {
                    PyToken name = Next();
                    if (name.Type != TokenType.identifier) {
                        throw new ParseErrorException("A name must follow the dot: " + name.Text);
                    }
                    // Spacing is kept: "x . y" gives a Member whose text is "x . y", because
                    // GetText spans from the first token.
                    expression = new PyExpression(ExpressionType.Member, GetText(), expression, name.Text);
                }
                else if (token.Type == TokenType.parenOpen || token.Type == TokenType.bracketOpen) {
                    SkipGroup(token);
                    ExpressionType type = token.Type == TokenType.parenOpen ? ExpressionType.Call : ExpressionType.Subscription;
                    expression = new PyExpression(type, GetText(), expression, null);
                }
                else {
                    throw new ParseErrorException("Unexpected " + token.Text);
                }
            }
            return expression;
        }

        PyToken Next() {
            if (_position >= _tokens.Count) {
                throw new ParseErrorException("Unexpected end of the expression");
            }
            return _tokens[_position++];
        }

        /// <summary>
        /// Moves past the brackets opened by open, through the one that closes it.
        /// </summary>
        void SkipGroup(PyToken open) {
            Stack<TokenType> closers = new Stack<TokenType>();
            // The stack holds the expected closers, innermost on top; each opener pushes its
            // closer, and each closer must equal the top.
            closers.Push(GetCloser(open.Type));
            while (closers.Count != 0) {
                PyToken token = Next();
                // GetCloser returns other for anything that is not an opener, so this test picks
                // out openers.
                if (GetCloser(token.Type) != TokenType.other) {
                    closers.Push(GetCloser(token.Type));
                }
                else if (token.Type == TokenType.parenClose || token.Type == TokenType.bracketClose || token.Type == TokenType.braceClose) {
                    // "(a]" pops parenClose against bracketClose and throws; an unclosed group
                    // instead runs Next past the end and throws there.
                    if (closers.Pop() != token.Type) {
                        throw new ParseErrorException("Unmatched " + token.Text);
                    }
                }
            }
        }

        static TokenType GetCloser(TokenType open) {
            switch (open) {
                case TokenType.parenOpen: return TokenType.parenClose;
                case TokenType.bracketOpen: return TokenType.bracketClose;
                case TokenType.braceOpen: return TokenType.braceClose;
                default: return TokenType.other;
            }
        }

        /// <summary>
        /// The input from the first token through the last one read.
        /// </summary>
        string GetText() {
            // The end of the last token read is its start plus its length: in "foo (1)", ')'
            // starts at 6 and ends at 7, so the text is "foo (1)".
            int end = _starts[_position - 1] + _tokens[_position - 1].Text.Length;
            // Cutting from _starts[0], the first kept token, drops any leading white space.
            return _text.Substring(_starts[0], end - _starts[0]);
        }
    }
}
