/*
 * Adapts Sentence.Parse to the IPythonParser interface. Each call builds a fresh ParseResult from
 * the dictionary and the parsed sentence. The previous result is ignored, and ResetStatus has
 * nothing to clear.
 */
namespace Editor.DefaultParser
{
    class PyParser : IPythonParser
    {

        private readonly IIntelisenceDictionary _dictionary;

        internal PyParser(IIntelisenceDictionary dictionary)
        {
            _dictionary = dictionary;
        }

        #region IPythonParser メンバ

        public IParseResult Parse(string text, int index, IParseResult lastResult)
        {
            var exp = new ParseResult(_dictionary, Sentence.Parse(text, index));
            return exp;
        }

        public void ResetStatus()
        {
        }

        #endregion
    }
}
