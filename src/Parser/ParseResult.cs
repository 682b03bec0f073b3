/*
 * Holds the outcome of parsing the editor text at the cursor: the token list, the cursor index,
 * and the expressions used for completion and help. The dictionary reads IntelisenceExpression and
 * HelpExpression to resolve types. Replace edits the shared token list in place when a completion
 * item is chosen, so Text and Tokens reflect that edit afterwards.
 */
using System;
using Editor.Parser.IronPythonParser;

namespace Editor.Parser {
	class ParseResult : IParseResult {
		readonly int _curosrIndex;
		readonly PyTokenCollection _tokens;
		readonly IPyExpression _intelisenceExpression;
		readonly IPyExpression _helpExpression;
		readonly PyLexer _lexer;

		internal ParseResult(PyTokenCollection tokens, int curosrIndex,IPyExpression intelisenceExpression, IPyExpression helpExpression, PyLexer lexer) {
			// Null expressions become Empty ones, so the properties and the show checks below can
			// call ToOriginalText without null checks.
			if(intelisenceExpression==null){
				intelisenceExpression = new PyExpression(ExpressionType.Empty);
			}
			if (helpExpression == null) {
				helpExpression = new PyExpression(ExpressionType.Empty);
			}
			_curosrIndex = curosrIndex;
			_tokens = tokens;
			_intelisenceExpression=intelisenceExpression;
			_helpExpression=helpExpression;
			_lexer = lexer;
		}

		/// <summary>
		/// 行末の3重引用符の中で改行した時にtrue
		/// </summary>
		internal bool IsTextContinue {
			get {
				if(_tokens.Count==0){
					return false;
				}
				return IsTextContinueToken(_tokens[_tokens.Count-1].Type);
			}
		}

		static bool IsTextContinueToken(TokenType tokenType) {
		    return tokenType == TokenType.longstring3 || tokenType == TokenType.longstring4;
		}

		internal IPyExpression IntelisenceExpression {
			get { return _intelisenceExpression; }
		}

		internal IPyExpression HelpExpression {
			get { return _helpExpression; }
		}

		public bool IsShowHelp {
			get {
				return _helpExpression.ToOriginalText() != "";
			}
		}


		public bool IsShowIntelisence() {
			return _intelisenceExpression.ToOriginalText() != "" || GetWord() != "";
		}

		public string GetWord() {
			// The token just before the cursor is the word being typed; only identifiers and
			// integers count, and anything else, or no token at all, yields an empty string.
			PyToken token = _tokens.GetTokenAt(_curosrIndex - 1);
			if(token==null){
				return "";
			}
			if (token.Type == TokenType.identifier || token.Type==TokenType.integer) {
				return token.Text;
			}
			return "";
		}

		public string Text {
			get {
				return _tokens.GetOriginalText();
			}
		}

		public int Replace(string selectedItem) {
			if(_lexer==null){ return 0; }
			// Only the first token of the lexed selection is used.
			PyTokenCollection tokens = _lexer.Lex(selectedItem);
			PyToken token = tokens[0];
			if (_tokens.Count == 0) {
				_tokens.Add(token);
				return _tokens.GetLength();
			}
			int index;
			PyToken cursorToken = _tokens.GetTokenAt(_curosrIndex, out index);
			if(cursorToken==null){
				// No token at the cursor, as when typing at the end of the text: if the token
				// before it is an identifier such as a partial "pri", the collection's final token
				// is overwritten with the selection; otherwise the selection is appended.
				PyToken lastToken = _tokens.GetTokenAt(_curosrIndex - 1, out index);

				if(lastToken.Type==TokenType.identifier){
					_tokens[_tokens.Count - 1] = token;
				}
				else{
					_tokens.Add(token);
				}
				
			}
			else if (index == 0) {
				PyToken lastToken = _tokens.GetTokenAt(_curosrIndex - 1);
				// Cursor at the token start: a partial word just before it is replaced; otherwise
				// replace if the selection extends that token, or insert before it.
				if (lastToken != null && lastToken.Type == TokenType.identifier) {
					_tokens[_tokens.IndexOf(lastToken)] = token;
				}
				else if (selectedItem.StartsWith(cursorToken.Text)) {
                    var i = _tokens.IndexOf(cursorToken);
					_tokens[i] = token;
				}
				else {
					var i = _tokens.IndexOf(cursorToken);
					_tokens.Insert(i, token);
				}
			}
			else {

				// Cursor inside a token: the whole token is swapped for the selection.
				int i = _tokens.IndexOf(cursorToken);
				_tokens[i] = token;
			}
			return _tokens.GetLength();
		}

		internal PyTokenCollection Tokens {
			get { return _tokens; }
		}
	}
}
