/*
 * Holds a dotted-expression segment that contains a string literal. Its text is fixed when the
 * token is constructed, and Length is that text's length.
 */
namespace Editor.DefaultParser
{
    public class TextToken : ILexical
    {
        private readonly string _text;

        internal TextToken(string text)
        {
            _text = text;
        }

        internal static TextToken Parse(string text)
        {
            return new TextToken(text);
        }

        public int Length
        {
            get { return _text.Length; }
        }

        public string Text
        {
            get { return _text; }
        }
    }
}
