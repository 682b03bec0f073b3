/*
 * Finds, for the text up to the cursor, the expression being completed and the call whose
 * parentheses enclose the cursor. Parse reuses tokens from a previous ParseResult, lexes the rest,
 * and locates the token just before the cursor. ParseIntelisence then walks backward from that
 * token through dots, identifiers, calls, subscripts and literals to build a Primary chain. The
 * chain is joined into text and parsed through _parserCache. ResetStatus clears that cache, and
 * _lexer is shared with every ParseResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Editor.Parser.IronPythonParser;

namespace Editor.Parser
{
    internal class PythonParser : IPythonParser
    {
        /// <summary>
        /// Turns joined primary text into an IPyExpression. It is used both for the expression
        /// being completed and for the enclosing call.
        /// </summary>
        private ParserCache _parserCache = new ParserCache();
        private PyLexer _lexer = new PyLexer();

        #region IPythonParser メンバ

        public IParseResult Parse(string text, int index)
        {
            // With no previous result, the whole text is lexed from scratch.
            return Parse(text, index, null);
        }

        public IParseResult Parse(string text, int index, IParseResult lastResult)
        {
            bool isIndent = false;
            var parseResult = lastResult as ParseResult;
            PyTokenCollection prevTokenCollection = new PyTokenCollection();
            string lastText = text;
            if (parseResult != null)
            {
                // The previous result's continuation flag tells the lexer whether lexing starts
                // inside an unfinished construct.
                isIndent = parseResult.IsTextContinue;
                prevTokenCollection = parseResult.Tokens.GetSubTokens(text);
                // At least two shared tokens are needed to reuse any. The last one is dropped so
                // that it is lexed again together with the remaining text. With fewer than two,
                // nothing is reused.
                if (prevTokenCollection.Count >= 2)
                {
                    prevTokenCollection.RemoveAt(prevTokenCollection.Count - 1);
                    // Only the text after the reused start is lexed again.
                    lastText = text.Substring(prevTokenCollection.GetLength());
                }
                else
                {
                    prevTokenCollection.Clear();
                }
            }

            // 解析
            var tokenCollection = _lexer.Lex(lastText, isIndent);
            // Puts the reused tokens back in front of the new ones, so the collection covers the
            // text in order again.
            tokenCollection.InsertRange(0, prevTokenCollection);

            Primary[] intelisencePrimaries = null;

            // 直前のトークンを探す
            var lastToken = tokenCollection.GetTokenAt(index - 1);
            if (lastToken == null)
            {
                // カレント行の冒頭にカーソル
                return new ParseResult(tokenCollection, index, null, null, null);
            }

            // ホワイトスペースを除いたトークン列を作っておく
            var tokensWithoutWhiteSpece = tokenCollection.CreateWithoutWhiteSpace();

            // 直前のトークンのインデックスを調べる
            int lastTokenIndex = tokensWithoutWhiteSpece.IndexOf(lastToken);
            // If the token before the cursor is not in the whitespace-free list, the scan moves
            // forward in the full list to the first token that is. If no such token exists,
            // lastTokenIndex stays -1.
            if (lastTokenIndex == -1)
            {
                //　すぐ前のトークンは改行トークンのため見つからない
                int notWhiteSpaceTokenIndex = tokenCollection.IndexOf(lastToken);
                for (int i = notWhiteSpaceTokenIndex; i < tokenCollection.Count; i++)
                {
                    lastTokenIndex = tokensWithoutWhiteSpece.IndexOf(tokenCollection[i]);
                    if (lastTokenIndex != -1)
                    {
                        break;
                    }
                }
            }

            // 直前のトークンのタイプで分岐
            if (lastToken.Type == TokenType.dot)
            {
                // .トークン
                intelisencePrimaries = ParseIntelisence(tokensWithoutWhiteSpece, lastTokenIndex);
            }
            else if (lastToken.Type == TokenType.identifier)
            {
                // 中断されたワード
                intelisencePrimaries = ParseIntelisence(tokensWithoutWhiteSpece, lastTokenIndex - 1);
            }
            else
            {
                intelisencePrimaries = new Primary[] { };
            }

            // 括弧の中か調べる
            int parenOpenIndex;
            if (lastTokenIndex != -1)
            {
                // Starting one past the last token makes the scan include that token. The search
                // then finds the nearest unmatched '(' before the cursor. For example, "obj.run(a,
                // " yields "(" and then the chain obj.run.
                parenOpenIndex = SearchParenOpen(tokensWithoutWhiteSpece, lastTokenIndex + 1);
            }
            else
            {
                parenOpenIndex = SearchParenOpen(tokensWithoutWhiteSpece, tokensWithoutWhiteSpece.Count);
            }
            Primary[] methodPrimaries = new Primary[] { };
            // The index must be above 0 so that a token exists before the '(' to serve as the call
            // target.
            if (0 < parenOpenIndex)
            {
                methodPrimaries = ParseIntelisence(tokensWithoutWhiteSpece, parenOpenIndex - 1);
            }

            string changeablePrimaryText = CreatePrimaryText(intelisencePrimaries);
            IPyExpression changeablePrimaryExp = null;
            // An empty chain produces empty text, and the cache is not consulted for it.
            if (changeablePrimaryText != "")
            {
                changeablePrimaryExp = _parserCache.Parse(changeablePrimaryText);
            }
            string methodPrimaryText = CreatePrimaryText(methodPrimaries);
            IPyExpression methodPrimaryExp = null;
            if (methodPrimaryText != "")
            {
                methodPrimaryExp = _parserCache.Parse(methodPrimaryText);
            }

            var result = new ParseResult(tokenCollection, index, changeablePrimaryExp, methodPrimaryExp, _lexer);

            return result;
        }

        /// <summary>
        /// Joins primaries with dots, except that subscriptions attach directly. For example, a,
        /// [0] and b give "a[0].b".
        /// </summary>
        private string CreatePrimaryText(Primary[] primaries)
        {
            if (primaries.Length == 0)
            {
                return "";
            }
            var result = new StringBuilder();
            result.Append(primaries[0].ToText());
            for (int i = 1; i < primaries.Length; i++)
            {
                if (primaries[i].Type != PrimaryType.Subscription)
                {
                    result.Append(".");
                }
                result.Append(primaries[i].ToText());
            }
            return result.ToString();
        }

        #region Intelisence解析

        /// <summary>
        /// The result is built by prepending, so it ends up in source order. The walk continues
        /// only while a dot separates primaries, except after a subscription. Brackets,
        /// dictionaries, strings and numbers end the chain, and a negative index returns an empty
        /// array.
        /// </summary>
        private Primary[] ParseIntelisence(PyTokenCollection tokens, int index)
        {
            var primaryList = new List<Primary>();
            if (index < 0) { return primaryList.ToArray(); }
            // A trailing dot is skipped, so the walk starts at the primary before it.
            if (tokens[index].Type == TokenType.dot) { index--; }
            while (0 <= index)
            {
                if (tokens[index].Type == TokenType.identifier)
                {
                    // 名称
                    var p = new Primary(tokens[index], PrimaryType.identifier);
                    p.Name = tokens[index].Text;
                    primaryList.Insert(0, p);
                    index--;
                }
                else if (tokens[index].Type == TokenType.parenClose)
                {
                    // メソッド
                    if (IsMethod(tokens, index))
                    {
                        // These tokens run from the name through the matching ')', so foo(1) is
                        // four tokens. Moving back by TokenCount lands on the token before the
                        // name.
                        var subTokens = GetMethodTokens(tokens, index);
                        var p = new Primary(subTokens, PrimaryType.Method);
                        p.Name = subTokens[0].Text;
                        primaryList.Insert(0, p);
                        index -= p.TokenCount;
                    }
                    else if (IsParenExpression(tokens, index))
                    {
                        // 括弧式
                        var subTokens = GetParenExpressionTokens(tokens, index);
                        var p = new Primary(subTokens, PrimaryType.ParenExpression);
                        primaryList.Insert(0, p);
                        index -= p.TokenCount;
                    }
                    else
                    {
                        break;
                    }
                }
                else if (tokens[index].Type == TokenType.bracketClose)
                {
                    if (IsSubscription(tokens, index))
                    {
                        // 部分参照
                        var subTokens = GetSubscriptionTokens(tokens, index);
                        var p = new Primary(subTokens, PrimaryType.Subscription);
                        primaryList.Insert(0, p);
                        index -= p.TokenCount;
                        // The loop continues without requiring a dot, so the primary before '[' is
                        // read next, as in a[0].
                        continue;
                    }
                    else
                    {
                        // 配列などはサポートしてないで！
                        var subTokens = GetSubscriptionTokens(tokens, index);
                        var p = new Primary(subTokens, PrimaryType.Terminal);
                        primaryList.Insert(0, p);
                        index -= p.TokenCount;
                        break;
                    }
                }
                else if (tokens[index].Type == TokenType.braceClose)
                {
                    // 辞書
                    var subTokens = GetDictionaryTokens(tokens, index);
                    var p = new Primary(subTokens, PrimaryType.Dictionary);
                    primaryList.Insert(0, p);
                    index -= p.TokenCount;
                    break;
                }
                else if (IsStringEnd(tokens[index].Type))
                {
                    // 文字列
                    var p = new Primary(new PyToken("''", TokenType.shortstring2), PrimaryType.Text);
                    primaryList.Insert(0, p);
                    break;
                }
                else if (IsTerminal(tokens[index].Type))
                {
                    // 数値
                    var p = new Primary(tokens[index], PrimaryType.Terminal);
                    primaryList.Insert(0, p);
                    break;
                }
                // After an identifier, method or parenthesised group, the chain continues only
                // past a dot. Any other token ends it.
                if (0 <= index && tokens[index].Type == TokenType.dot)
                {
                    index--;
                }
                else
                {
                    break; // ループを抜ける
                }
            }
            return primaryList.ToArray();
        }

        #region Dictionary解析

        /// <summary>
        /// Returns the tokens from the matching '{' through index. If there is no match, the
        /// collection is empty.
        /// </summary>
        private PyTokenCollection GetDictionaryTokens(PyTokenCollection tokensWithoutWhiteSpece, int index)
        {
            var tkns = new PyTokenCollection();
            int newIndex = SearchBraceOpen(tokensWithoutWhiteSpece, index);
            if (newIndex < 0) { return tkns; }
            for (int i = newIndex; i <= index; i++)
            {
                tkns.Add(tokensWithoutWhiteSpece[i]);
            }
            return tkns;
        }

        private int SearchBraceOpen(PyTokenCollection tokensWithoutWhiteSpece, int index)
        {
            // The token at index counts as the closing brace, so the level starts at 1. The scan
            // returns the '{' that brings the level to 0, or -1 if none does.
            int level = 1;
            for (int i = index - 1; 0 <= i; i--)
            {
                if (tokensWithoutWhiteSpece[i].Type == TokenType.braceClose)
                {
                    level++;
                }
                else if (tokensWithoutWhiteSpece[i].Type == TokenType.braceOpen)
                {
                    level--;
                }
                if (level == 0)
                {
                    return i;
                }
            }

            return -1;
        }
        #endregion

        /// <summary>
        /// True for the integer and float literal token types.
        /// </summary>
        private bool IsTerminal(TokenType tokenType)
        {
            return
                tokenType == TokenType.floatnumber1 ||
                tokenType == TokenType.floatnumber2 ||
                tokenType == TokenType.floatnumber3 ||
                tokenType == TokenType.hexinteger ||
                tokenType == TokenType.integer ||
                tokenType == TokenType.octinteger;
        }
        /// <summary>
        /// True for the string literal token types that end a chain in ParseIntelisence.
        /// </summary>
        private bool IsStringEnd(TokenType tokenType)
        {
            return
                tokenType == TokenType.shortstring1 ||
                tokenType == TokenType.shortstring2 ||
                tokenType == TokenType.longstring1 ||
                tokenType == TokenType.longstring2 ||
                tokenType == TokenType.longstring5 ||
                tokenType == TokenType.longstring6;
        }

        #region 括弧解析
        private PyTokenCollection GetParenExpressionTokens(PyTokenCollection tokensWithoutWhiteSpece, int index)
        {
            var tkns = new PyTokenCollection();
            // If there is no matching '(', the result is empty.
            int newIndex = SearchParenOpen(tokensWithoutWhiteSpece, index);
            if (newIndex < 0) { return tkns; }
            for (int i = newIndex; i <= index; i++)
            {
                tkns.Add(tokensWithoutWhiteSpece[i]);
            }
            return tkns;
        }

        /// <summary>
        /// True whenever a matching '(' exists before index.
        /// </summary>
        private bool IsParenExpression(PyTokenCollection tokensWithoutWhiteSpece, int index)
        {
            int newIndex = SearchParenOpen(tokensWithoutWhiteSpece, index);
            if (newIndex < 0) { return false; }
            return true;
        }

        #endregion

        #region 部分参照解析

        private PyTokenCollection GetSubscriptionTokens(PyTokenCollection tokensWithoutWhiteSpece, int index)
        {
            var tkns = new PyTokenCollection();
            int newIndex = SearchBracketOpen(tokensWithoutWhiteSpece, index);
            if (newIndex < 0) { return tkns; }
            for (int i = newIndex; i <= index; i++)
            {
                tkns.Add(tokensWithoutWhiteSpece[i]);
            }
            return tkns;
        }

        /// <summary>
        /// A bracket group counts as a subscription only when an identifier, ']' or ')' comes right
        /// before its '['. A '[' at position 0 or with no match returns false.
        /// </summary>
        private bool IsSubscription(PyTokenCollection tokensWithoutWhiteSpece, int index)
        {
            int newIndex = SearchBracketOpen(tokensWithoutWhiteSpece, index);
            if (newIndex <= 0) { return false; }
            if (tokensWithoutWhiteSpece[newIndex - 1].Type == TokenType.identifier ||
                tokensWithoutWhiteSpece[newIndex - 1].Type == TokenType.bracketClose ||
                tokensWithoutWhiteSpece[newIndex - 1].Type == TokenType.parenClose
                )
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 左カッコを探す。
        /// </summary>
        private static int SearchBracketOpen(PyTokenCollection tokensWithoutWhiteSpece, int index)
        {
            // The scan counts nesting the same way as SearchParenOpen, but for square brackets.
            int level = 1;
            for (int i = index - 1; 0 <= i; i--)
            {
                if (tokensWithoutWhiteSpece[i].Type == TokenType.bracketClose)
                {
                    level++;
                }
                else if (tokensWithoutWhiteSpece[i].Type == TokenType.bracketOpen)
                {
                    level--;
                }
                if (level == 0)
                {
                    return i;
                }
            }

            return -1;
        }
        #endregion

        #region メソッド解析

        private PyTokenCollection GetMethodTokens(PyTokenCollection tokensWithoutWhiteSpece, int index)
        {
            var tkns = new PyTokenCollection();
            int newIndex = SearchParenOpen(tokensWithoutWhiteSpece, index);
            // The tokens include the identifier before '(', so subTokens[0] is the method name.
            // Without that identifier, the result is empty.
            if (newIndex <= 0) { return tkns; }
            if (tokensWithoutWhiteSpece[newIndex - 1].Type != TokenType.identifier) { return tkns; }
            for (int i = newIndex - 1; i <= index; i++)
            {
                tkns.Add(tokensWithoutWhiteSpece[i]);
            }
            return tkns;
        }

        /// <summary>
        /// A call is a matched '(' with an identifier immediately before it.
        /// </summary>
        private bool IsMethod(PyTokenCollection tokensWithoutWhiteSpece, int index)
        {
            int newIndex = SearchParenOpen(tokensWithoutWhiteSpece, index);
            if (newIndex <= 0) { return false; }
            if (tokensWithoutWhiteSpece[newIndex - 1].Type == TokenType.identifier)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 左カッコを探す。
        /// </summary>
        private static int SearchParenOpen(PyTokenCollection tokensWithoutWhiteSpece, int index)
        {
            // Example: tokens f ( a ( b ) ) searched from index 6 reach level 2 at 5, level 1 at 3
            // and level 0 at 1, so the result is 1. When the search starts past the last token, it
            // finds the nearest unmatched '('.
            int parenLevel = 1;
            for (int i = index - 1; 0 <= i; i--)
            {
                if (tokensWithoutWhiteSpece[i].Type == TokenType.parenClose)
                {
                    parenLevel++;
                }
                else if (tokensWithoutWhiteSpece[i].Type == TokenType.parenOpen)
                {
                    parenLevel--;
                }
                if (parenLevel == 0)
                {
                    return i;
                }
            }

            return -1;
        }
        #endregion

        #endregion

        #endregion

        #region IPythonParser メンバ


        public void ResetStatus()
        {
            // Only the expression cache is cleared; the lexer and its state are kept.
            _parserCache.Clear();
        }

        #endregion
    }
}
