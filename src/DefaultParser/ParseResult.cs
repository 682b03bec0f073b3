/*
 * Wraps a parsed Sentence together with the dictionary that answers it. It exposes the word under
 * the caret, the elements before it, and the callee of the open call, and it rewrites the text
 * when a completion is chosen.
 */
namespace Editor.DefaultParser
{
    /// <summary>
    /// The element texts of a Sentence, which IronPythonDefaultDictionary looks up.
    /// </summary>
    class ParseResult : IParseResult
    {
        private readonly IIntelisenceDictionary _dictionary;
        private readonly Sentence _sentence;

        internal ParseResult(IIntelisenceDictionary dictionary, Sentence sentence)
        {
            _dictionary = dictionary;
            _sentence = sentence;
        }

        /// <summary>
        /// The typed expression's element texts but the last, which is the word being typed.
        /// </summary>
        internal string[] GetPickUpTokens()
        {
            return _sentence.Expression.ToStringArray(0, _sentence.Expression.Count - 1);
        }

        internal string[] GetHelpTokens()
        {
            if (_sentence.Callee == null)
            {
                return new string[] { };
            }
            return _sentence.Callee.ToStringArray(0, _sentence.Callee.Count);
        }

        #region IParseResult メンバ

        public bool IsShowHelp
        {
            // The dictionary is consulted only when a callee exists, and again on every read of
            // this property.
            get { return GetHelpTokens().Length != 0 && _dictionary.GetHelp(this).Count != 0; }
        }

        public bool IsShowIntelisence()
        {
            // Completion applies after a dot (more than one element), or once the last word has
            // any non-space character.
            return _sentence.Expression.Count > 1 || GetWord() != "";
        }

        public string GetWord()
        {
            return _sentence.Expression[_sentence.Expression.Count - 1].Text.Trim();
        }

        public string Text
        {
            get { return _sentence.Text; }
        }

        public int Replace(string selectedItem)
        {
            var expression = _sentence.Expression;
            // The expression ends at the caret, so it starts at the caret minus its length: for "x
            // = os.pa" with the caret at 9 and an expression of length 5, start is 4.
            int start = _sentence.Index - expression.Length;
            expression.ReplaceLastToken(selectedItem);
            // Text before the expression and after the caret is kept; only the span between them
            // is replaced.
            _sentence.Text = _sentence.Text.Substring(0, start) + expression.Text + _sentence.Text.Substring(_sentence.Index);
            // The new caret sits just after the rewritten expression.
            return start + expression.Text.Length;
        }

        #endregion
    }
}
