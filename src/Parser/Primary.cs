/*
 * Pairs a run of tokens with a PrimaryType and an optional settable name; the single-token
 * constructor wraps its token in a new collection.
 */
using System;
using System.Text;
using Editor.Parser.IronPythonParser;

namespace Editor.Parser {
	class Primary {
		readonly PyTokenCollection _tokens;
		readonly PrimaryType _type;
		string _name = "";

		internal Primary(PyTokenCollection tokens,PrimaryType type) {
			_tokens = tokens;
			_type = type;
		}

		internal Primary(PyToken token, PrimaryType type) : this(new PyTokenCollection { token }, type) {
		}

		internal int TokenCount {
			get { return _tokens.Count; }
		}

		/// <summary>
		/// 空白を挿入して連結したトークンを返す
		/// </summary>
		/// <returns></returns>
		internal string ToText() {
			// Every token is followed by a space, the last one included: tokens "a" and "b" give
			// "a b ".
			StringBuilder sb = new StringBuilder();
			foreach (PyToken token in _tokens) {
				sb.Append(token.Text);
				sb.Append(" ");
			}
			return sb.ToString();
		}

		internal string Name {
			get { return _name; }
			set { _name = value; }
		}

		internal PrimaryType Type {
			get { return _type; }
		}
	}
}
