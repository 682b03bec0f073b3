/*
 * Memoizes PyParser results by exact input text; text that fails to parse gets a fresh Empty
 * expression each time and is not cached, so it is parsed again on the next call.
 */
using System.Collections.Generic;
using Editor.Parser.IronPythonParser;

namespace Editor.Parser {
    class ParserCache {
        Dictionary<string, IPyExpression> _cache=new Dictionary<string,IPyExpression>();
        PyParser parser = new PyParser();

        internal IPyExpression Parse(string text) {
            IPyExpression result;
            if(!_cache.TryGetValue(text,out result)){
                try {
                    result = parser.Parse(text);
                    _cache[text] = result;
                }
                catch (ParseErrorException) {
                    return new PyExpression(ExpressionType.Empty);
                }
                
            }
            return result;
        }

        internal void Clear() {
            // Clear replaces the dictionary instead of emptying it.
            _cache=new Dictionary<string,IPyExpression>();
        }
    }
}
